// Stand-in for ReactiveUI.XamForms.Registrations (ReactiveUI.XamForms package). ReactiveUI's InitializeReactiveUI (called
// by SylaLia's CompositionRoot after Locator.SetLocator, and by ReactiveUI itself each time Splat's locator is replaced)
// looks this class up by the name "ReactiveUI.XamForms.Registrations, ReactiveUI.XamForms", makes one and calls Register
// through ReactiveUI's internal IWantsToRegisterStuff (added to it at build time, see InternalAccess.cs). Register adds the
// Forms IActivationForViewFetcher and sets RxApp.MainThreadScheduler to Forms' main thread; it runs after ReactiveUI's own
// platform registrations, which would otherwise leave the main-thread scheduler on the thread pool.
// The module initializer does the same into the current locator as soon as this assembly loads, so WhenActivated works
// with no InitializeReactiveUI call at all.
using System;
using System.Runtime.CompilerServices;
using ReactiveUI;
using Splat;

namespace ReactiveUI.XamForms
{
    [ImplementsInternalInterface("ReactiveUI.IWantsToRegisterStuff")]
    public class Registrations
    {
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            if (registerFunction == null)
            {
                throw new ArgumentNullException(nameof(registerFunction));
            }

            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            RxApp.MainThreadScheduler = XamarinFormsMainThreadScheduler.Instance;
        }

        [ModuleInitializer]
        internal static void RegisterOnLoad()
        {
            // Reading RxApp first lets ReactiveUI initialize itself (which, through InitializeReactiveUI, already
            // calls Register above); registering again afterwards keeps the result when ReactiveUI is in its unit
            // test mode, whose initialization ends by resetting the main-thread scheduler.
            _ = RxApp.TaskpoolScheduler;
            var resolver = Locator.CurrentMutable;
            new Registrations().Register((factory, serviceType) => resolver.RegisterConstant(factory(), serviceType));
        }
    }
}
