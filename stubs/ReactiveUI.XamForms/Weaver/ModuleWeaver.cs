// Build-time helper of the ReactiveUI.XamForms stand-in. ReactiveUI 20's InitializeReactiveUI creates
// "ReactiveUI.XamForms.Registrations" and casts it to ReactiveUI.IWantsToRegisterStuff, an internal interface that C#
// outside ReactiveUI cannot implement. After the C# compile, this weaver adds that interface to every class marked
// [ImplementsInternalInterface("Full.Interface.Name")] and makes the class's public methods with the interface's names
// and signatures its implementations. The assembly also carries [IgnoresAccessChecksTo("ReactiveUI")] so the runtime
// lets it implement the internal interface.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;

namespace InternalInterface.Fody
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string MarkerName = "ReactiveUI.XamForms.ImplementsInternalInterfaceAttribute";

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield break;
        }

        public override bool ShouldCleanReference => false;

        /// <summary>Looks in the assemblies this one references, non-public types included.</summary>
        private TypeDefinition FindInReferences(string fullName)
        {
            foreach (var reference in ModuleDefinition.AssemblyReferences)
            {
                AssemblyDefinition assembly;
                try
                {
                    assembly = ModuleDefinition.AssemblyResolver.Resolve(reference);
                }
                catch (AssemblyResolutionException)
                {
                    continue;
                }

                var type = assembly?.MainModule.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        public override void Execute()
        {
            foreach (var type in ModuleDefinition.GetTypes().ToList())
            {
                foreach (var marker in type.CustomAttributes.Where(a => a.AttributeType.FullName == MarkerName).ToList())
                {
                    var interfaceName = (string)marker.ConstructorArguments[0].Value;
                    var interfaceDefinition = FindInReferences(interfaceName);
                    if (interfaceDefinition == null)
                    {
                        WriteError($"{type.FullName}: interface {interfaceName} not found in the referenced assemblies.");
                        continue;
                    }

                    type.Interfaces.Add(new InterfaceImplementation(ModuleDefinition.ImportReference(interfaceDefinition)));

                    foreach (var interfaceMethod in interfaceDefinition.Methods)
                    {
                        var implementation = type.Methods.FirstOrDefault(m =>
                            m.Name == interfaceMethod.Name && !m.IsStatic && m.IsPublic &&
                            m.Parameters.Count == interfaceMethod.Parameters.Count &&
                            m.ReturnType.FullName == interfaceMethod.ReturnType.FullName &&
                            m.Parameters.Select(p => p.ParameterType.FullName)
                                .SequenceEqual(interfaceMethod.Parameters.Select(p => p.ParameterType.FullName)));
                        if (implementation == null)
                        {
                            WriteError($"{type.FullName} has no public method matching {interfaceMethod.FullName}.");
                            continue;
                        }

                        if (!implementation.IsVirtual)
                        {
                            implementation.IsVirtual = true;
                            implementation.IsNewSlot = true;
                            implementation.IsFinal = true;
                        }

                        implementation.IsHideBySig = true;
                    }

                    type.CustomAttributes.Remove(marker);
                    WriteInfo($"{type.FullName} now implements {interfaceName}.");
                }
            }
        }
    }
}
