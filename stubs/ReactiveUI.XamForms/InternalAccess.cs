// Part of the ReactiveUI.XamForms stand-in: the marker that the build-time weaver in ./Weaver reads, and the
// runtime's IgnoresAccessChecksTo attribute, so that Registrations may implement ReactiveUI's internal
// IWantsToRegisterStuff (see Registrations.cs).
using System;

[assembly: System.Runtime.CompilerServices.IgnoresAccessChecksTo("ReactiveUI")]

namespace ReactiveUI.XamForms
{
    /// <summary>Read and removed by the InternalInterface weaver, which adds the named interface to the class.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ImplementsInternalInterfaceAttribute : Attribute
    {
        public ImplementsInternalInterfaceAttribute(string interfaceFullName) => InterfaceFullName = interfaceFullName;

        public string InterfaceFullName { get; }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Read by the .NET runtime: this assembly may use the named assembly's non-public types.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName) => AssemblyName = assemblyName;

        public string AssemblyName { get; }
    }
}
