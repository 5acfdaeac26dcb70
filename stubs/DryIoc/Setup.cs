// Stand-in for DryIoc (the IoC container): rules, registration options and the public registry view, written from
// the app's callers (CompositionRoot.cs). Only the members the app uses are here.
using System;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    /// <summary>Container-wide options, chained when the container is created.</summary>
    public sealed class Rules
    {
        internal static readonly Rules Default = new Rules(false, false);

        private Rules(bool useInterpretation, bool trackingDisposableTransients)
        {
            UseInterpretation = useInterpretation;
            TrackingDisposableTransients = trackingDisposableTransients;
        }

        /// <summary>Resolution trees are interpreted rather than compiled; this container always does that.</summary>
        internal bool UseInterpretation { get; }

        /// <summary>Disposable transients are tracked in the current scope, or in the singleton scope when none is open.</summary>
        internal bool TrackingDisposableTransients { get; }

        public Rules WithUseInterpretation() => new Rules(true, TrackingDisposableTransients);

        public Rules WithTrackingDisposableTransients() => new Rules(UseInterpretation, true);
    }

    /// <summary>Per-registration options (the DryIoc 4 positional form of <see cref="With"/>).</summary>
    public sealed class Setup
    {
        internal static readonly Setup Default = new Setup();

        private Setup() { }

        internal object Metadata { get; private set; }
        internal Func<Request, bool> Condition { get; private set; }
        /// <summary>Each resolve of the service opens a new scope (child of the current one, disposed with it)
        /// in which the service and its dependencies are created.</summary>
        internal bool OpenResolutionScope { get; private set; }
        internal bool AsResolutionCall { get; private set; }
        internal bool AsResolutionRoot { get; private set; }
        /// <summary>The container never disposes the instance.</summary>
        internal bool PreventDisposal { get; private set; }
        internal bool WeaklyReferenced { get; private set; }
        /// <summary>Accepted for a disposable transient; the container raises no error for those anyway.</summary>
        internal bool AllowDisposableTransient { get; private set; }
        /// <summary>A disposable transient is tracked in the current scope (or the singleton scope).</summary>
        internal bool TrackDisposableTransient { get; private set; }
        internal bool UseParentReuse { get; private set; }
        internal int DisposalOrder { get; private set; }
        /// <summary>Chosen when a single resolve finds several registrations of the service.</summary>
        internal bool PreferInSingleServiceResolve { get; private set; }

        public static Setup With(
            object metadataOrFuncOfMetadata = null,
            Func<Request, bool> condition = null,
            bool openResolutionScope = false,
            bool asResolutionCall = false,
            bool asResolutionRoot = false,
            bool preventDisposal = false,
            bool weaklyReferenced = false,
            bool allowDisposableTransient = false,
            bool trackDisposableTransient = false,
            bool useParentReuse = false,
            int disposalOrder = 0,
            bool preferInSingleServiceResolve = false) =>
            new Setup
            {
                Metadata = metadataOrFuncOfMetadata,
                Condition = condition,
                OpenResolutionScope = openResolutionScope,
                AsResolutionCall = asResolutionCall,
                AsResolutionRoot = asResolutionRoot,
                PreventDisposal = preventDisposal,
                WeaklyReferenced = weaklyReferenced,
                AllowDisposableTransient = allowDisposableTransient,
                TrackDisposableTransient = trackDisposableTransient,
                UseParentReuse = useParentReuse,
                DisposalOrder = disposalOrder,
                PreferInSingleServiceResolve = preferInSingleServiceResolve,
            };
    }

    /// <summary>What to do when the service already has a registration.</summary>
    public enum IfAlreadyRegistered
    {
        /// <summary>The default: add the registration next to the existing ones.</summary>
        AppendNotKeyed,
        /// <summary>Add the registration unless one with the same implementation type is there.</summary>
        AppendNewImplementation,
    }

    /// <summary>What a resolve does when the service cannot be resolved.</summary>
    public enum IfUnresolved
    {
        Throw,
        ReturnDefault,
    }

    public enum FactoryType
    {
        Service,
    }

    /// <summary>Chooses how a reflection registration creates its instance.</summary>
    public delegate FactoryMethod FactoryMethodSelector(Request request);

    /// <summary>How a registration is made: here, only which constructor it uses.</summary>
    public sealed class Made
    {
        private Made(FactoryMethodSelector factoryMethod) => FactoryMethod = factoryMethod;

        internal FactoryMethodSelector FactoryMethod { get; }

        public static implicit operator Made(FactoryMethodSelector factoryMethod) => new Made(factoryMethod);
    }

    /// <summary>The constructor a reflection registration calls.</summary>
    public sealed class FactoryMethod
    {
        internal FactoryMethod(ConstructorInfo constructor) => Constructor = constructor;

        internal ConstructorInfo Constructor { get; }

        /// <summary>
        /// The public constructor with the most parameters that can all be supplied (by a Func argument, a used
        /// instance, a registration or a default value). The container uses it for every reflection registration.
        /// </summary>
        public static readonly FactoryMethodSelector ConstructorWithResolvableArguments = request =>
        {
            var type = request.Factory.ImplementationType;
            var constructors = type.GetConstructors();
            if (constructors.Length == 0)
                throw new ContainerException($"{type} has no public constructor.");
            if (constructors.Length == 1)
                return new FactoryMethod(constructors[0]);

            var byParameterCount = constructors.OrderByDescending(c => c.GetParameters().Length).ToArray();
            var chosen = byParameterCount.FirstOrDefault(c =>
                c.GetParameters().All(p => request.Context.CanSupply(p, request.Args)));
            return new FactoryMethod(chosen ?? byParameterCount[0]);
        };
    }

    /// <summary>A registered way of producing a service; shared by a registration and the mappings to it.</summary>
    public sealed class Factory
    {
        private static int lastId;

        internal Factory(Type implementationType, IReuse reuse, Setup setup, Made made,
            Func<IResolverContext, object> factoryDelegate = null, bool hasInstance = false, object instance = null)
        {
            Id = System.Threading.Interlocked.Increment(ref lastId);
            ImplementationType = implementationType;
            Reuse = reuse;
            Setup = setup ?? Setup.Default;
            Made = made;
            Delegate = factoryDelegate;
            HasInstance = hasInstance;
            Instance = instance;
        }

        public Type ImplementationType { get; }

        internal int Id { get; }
        internal IReuse Reuse { get; }
        internal Setup Setup { get; }
        internal Made Made { get; }
        internal Func<IResolverContext, object> Delegate { get; }
        internal bool HasInstance { get; }
        internal object Instance { get; }

        public override string ToString() =>
            $"{{ID={Id}, ImplType={ImplementationType}, Reuse={Reuse ?? DryIoc.Reuse.Transient}}}";
    }

    public readonly struct ServiceRegistrationInfo
    {
        internal ServiceRegistrationInfo(Type serviceType, object serviceKey, Factory factory)
        {
            ServiceType = serviceType;
            ServiceKey = serviceKey;
            Factory = factory;
        }

        public Type ServiceType { get; }
        public Type ImplementationType => Factory.ImplementationType;

        internal object ServiceKey { get; }
        internal Factory Factory { get; }
    }

    /// <summary>Thrown when the container cannot register or resolve a service.</summary>
    internal sealed class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception inner = null) : base(message, inner) { }
    }
}
