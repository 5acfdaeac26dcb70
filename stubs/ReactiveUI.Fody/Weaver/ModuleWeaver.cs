// Stand-in for the weaver of the ReactiveUI.Fody package, written from SylaLia's callers of [Reactive],
// [ObservableAsProperty] and ToPropertyEx. Fody runs it after compiling each project that imports
// ../ReactiveUI.Fody.targets. In every class that is a ReactiveUI IReactiveObject (a ReactiveObject):
//  - [Reactive] auto-property: its setter becomes
//        this.RaiseAndSetIfChanged(ref <backing field>, value, "Name");
//    so a different value raises PropertyChanging/PropertyChanged and an equal one raises nothing.
//    Properties with a hand-written setter, abstract/interface properties and classes that are not
//    ReactiveObjects are left as written (they are plain properties there).
//  - [ObservableAsProperty] on a property or on its getter: a field
//        ObservableAsPropertyHelper<T> <Name>$ObservableAsPropertyHelper
//    is added (ToPropertyEx stores its helper there), and the getter becomes
//        return field != null ? field.Value : default(T);
//    The ObservableAsPropertyHelper raises the change notifications for each new value.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody.Weaver
{
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ObservableAsPropertyAttributeName = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";

        /// <summary>Same rule as ObservableAsPropertyExtensions.HelperFieldName in the helpers assembly.</summary>
        private static string HelperFieldName(string propertyName) => "<" + propertyName + ">$ObservableAsPropertyHelper";

        private MethodReference raiseAndSetIfChanged;
        private TypeReference helperType;
        private MethodReference helperGetValue;

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
            yield return "netstandard";
            yield return "mscorlib";
            yield return "System.Runtime";
        }

        // The helpers assembly holds ToPropertyEx, which runs at run time: keep the reference.
        public override bool ShouldCleanReference => false;

        public override void Execute()
        {
            var reactiveProperties = 0;
            var helperProperties = 0;

            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass && !t.IsInterface).ToList())
            {
                var marked = type.Properties
                    .Where(p => HasAttribute(p, ReactiveAttributeName) || HasObservableAsProperty(p))
                    .ToList();
                if (marked.Count == 0)
                {
                    continue;
                }

                if (!IsReactiveObject(type))
                {
                    foreach (var property in marked)
                    {
                        WriteInfo($"ReactiveUI weaver: {type.FullName}.{property.Name} is in a class that is not a ReactiveObject; left as a plain property.");
                    }

                    continue;
                }

                EnsureImports();

                foreach (var property in marked)
                {
                    if (HasAttribute(property, ReactiveAttributeName) && WeaveReactive(type, property))
                    {
                        reactiveProperties++;
                    }

                    if (HasObservableAsProperty(property) && WeaveObservableAsProperty(type, property))
                    {
                        helperProperties++;
                    }
                }
            }

            WriteInfo($"ReactiveUI weaver: {reactiveProperties} [Reactive] and {helperProperties} [ObservableAsProperty] properties woven in {ModuleDefinition.Assembly.Name.Name}.");
        }

        private void EnsureImports()
        {
            if (raiseAndSetIfChanged != null)
            {
                return;
            }

            var extensions = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions");
            var raiseAndSet = extensions.Methods.Single(m =>
                m.Name == "RaiseAndSetIfChanged" && m.HasGenericParameters && m.GenericParameters.Count == 2 && m.Parameters.Count == 4);
            raiseAndSetIfChanged = ModuleDefinition.ImportReference(raiseAndSet);

            var helper = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
            helperType = ModuleDefinition.ImportReference(helper);
            helperGetValue = ModuleDefinition.ImportReference(helper.Methods.Single(m => m.Name == "get_Value" && m.Parameters.Count == 0));
        }

        private bool WeaveReactive(TypeDefinition type, PropertyDefinition property)
        {
            var setter = property.SetMethod;
            if (setter == null || setter.IsStatic || !setter.HasBody)
            {
                WriteWarning($"ReactiveUI weaver: [Reactive] {type.FullName}.{property.Name} has no instance setter with a body; left as written.");
                return false;
            }

            var backingField = type.Fields.FirstOrDefault(f => f.Name == "<" + property.Name + ">k__BackingField" && !f.IsStatic);
            if (backingField == null)
            {
                // A hand-written property (e.g. one that already calls RaiseAndSetIfChanged): nothing to do.
                WriteInfo($"ReactiveUI weaver: [Reactive] {type.FullName}.{property.Name} is not an auto-property; left as written.");
                return false;
            }

            var self = SelfReference(type);
            var field = FieldOf(backingField, self);
            var raise = new GenericInstanceMethod(raiseAndSetIfChanged);
            raise.GenericArguments.Add(self);
            raise.GenericArguments.Add(property.PropertyType);

            ClearBody(setter);
            var il = setter.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, field);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, raise);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
            setter.Body.OptimizeMacros();
            return true;
        }

        private bool WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property)
        {
            var getter = property.GetMethod;
            if (getter == null || getter.IsStatic || !getter.HasBody)
            {
                WriteWarning($"ReactiveUI weaver: [ObservableAsProperty] {type.FullName}.{property.Name} has no instance getter with a body; left as written.");
                return false;
            }

            var name = HelperFieldName(property.Name);
            if (type.Fields.Any(f => f.Name == name))
            {
                return false; // woven already
            }

            var fieldType = helperType.MakeGenericInstanceType(property.PropertyType);
            var fieldDefinition = new FieldDefinition(name, FieldAttributes.Private, fieldType);
            type.Fields.Add(fieldDefinition);

            var field = FieldOf(fieldDefinition, SelfReference(type));
            var getValue = new MethodReference(helperGetValue.Name, helperGetValue.ReturnType, fieldType)
            {
                HasThis = true,
                ExplicitThis = false,
                CallingConvention = helperGetValue.CallingConvention,
            };

            ClearBody(getter);
            var result = new VariableDefinition(property.PropertyType);
            getter.Body.Variables.Add(result);
            getter.Body.InitLocals = true;

            var il = getter.Body.GetILProcessor();
            var hasHelper = il.Create(OpCodes.Callvirt, getValue);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, field);
            il.Emit(OpCodes.Dup);
            il.Emit(OpCodes.Brtrue, hasHelper);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ldloca, result);
            il.Emit(OpCodes.Initobj, property.PropertyType);
            il.Emit(OpCodes.Ldloc, result);
            il.Emit(OpCodes.Ret);
            il.Append(hasHelper);
            il.Emit(OpCodes.Ret);
            getter.Body.OptimizeMacros();
            return true;
        }

        private static void ClearBody(MethodDefinition method)
        {
            method.Body.Instructions.Clear();
            method.Body.Variables.Clear();
            method.Body.ExceptionHandlers.Clear();
            if (method.DebugInformation != null)
            {
                method.DebugInformation.SequencePoints.Clear();
                method.DebugInformation.Scope = null;
            }
        }

        /// <summary>The type as seen from its own members: Foo`1&lt;T&gt; for a generic class, the type itself otherwise.</summary>
        private static TypeReference SelfReference(TypeDefinition type)
        {
            if (!type.HasGenericParameters)
            {
                return type;
            }

            var self = new GenericInstanceType(type);
            foreach (var parameter in type.GenericParameters)
            {
                self.GenericArguments.Add(parameter);
            }

            return self;
        }

        private static FieldReference FieldOf(FieldDefinition field, TypeReference self) =>
            self is GenericInstanceType ? new FieldReference(field.Name, field.FieldType, self) : field;

        private static bool HasAttribute(ICustomAttributeProvider provider, string name) =>
            provider != null && provider.HasCustomAttributes && provider.CustomAttributes.Any(a => a.AttributeType.FullName == name);

        private static bool HasObservableAsProperty(PropertyDefinition property) =>
            HasAttribute(property, ObservableAsPropertyAttributeName) || HasAttribute(property.GetMethod, ObservableAsPropertyAttributeName);

        private bool IsReactiveObject(TypeDefinition type)
        {
            for (var current = type; current != null;)
            {
                if (current.FullName == "ReactiveUI.ReactiveObject" || current.Interfaces.Any(i => IsReactiveInterface(i.InterfaceType)))
                {
                    return true;
                }

                if (current.BaseType == null)
                {
                    return false;
                }

                try
                {
                    current = current.BaseType.Resolve();
                }
                catch (AssemblyResolutionException exception)
                {
                    WriteWarning($"ReactiveUI weaver: cannot resolve a base type of {type.FullName} ({exception.Message}); its properties are left as written.");
                    return false;
                }
            }

            return false;
        }

        private static bool IsReactiveInterface(TypeReference interfaceType)
        {
            if (interfaceType.FullName == "ReactiveUI.IReactiveObject")
            {
                return true;
            }

            TypeDefinition definition;
            try
            {
                definition = interfaceType.Resolve();
            }
            catch (AssemblyResolutionException)
            {
                return false;
            }

            return definition != null && definition.Interfaces.Any(i => IsReactiveInterface(i.InterfaceType));
        }
    }
}
