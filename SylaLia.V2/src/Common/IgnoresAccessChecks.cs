// XamlC compiles TwoWay bindings to view-model properties with private setters into calls to those setters. Android's
// Mono runtime does not check member access for them; CoreCLR honours this attribute (it lets the assembly skip the
// access checks on the members of the assembly named), so the compiled bindings run the same way here.
[assembly: System.Runtime.CompilerServices.IgnoresAccessChecksTo("SylaLia.V2")]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName) => AssemblyName = assemblyName;

        public string AssemblyName { get; }
    }
}
