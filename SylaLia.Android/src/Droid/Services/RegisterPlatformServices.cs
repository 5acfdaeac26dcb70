/*
 * Binds Android implementations to shared service interfaces in CompositionRoot. MainApp attaches
 * Init to the RegisterPlatform event and passes in the tracker it created.
 */
using SylaLia.Android.Renderers;
using SylaLia.Android.Services;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;


namespace SylaLia.Droid.Services
{
    /// <summary>
    /// Register platform services
    /// </summary>
    public static class RegisterPlatformServices
    {
        /// <summary>
        /// Call on the earliest possible stage
        /// </summary>
        public static void Init(AppTrackingService appTrackingService)
        {
            // The tracker is registered as an existing instance, so shared code resolves the same
            // object that MainApp feeds lifecycle states into.
            CompositionRoot.RegisterInstance<AppTrackingService, IAppTrackingService>(appTrackingService);
            // Single-instance registrations share one object across resolves; the transient ones
            // below give a new object on each resolve.
            CompositionRoot.RegisterSingleInstanceAsInterface<ImageHelper, IImageHelper>();
            CompositionRoot.RegisterSingleInstanceAsInterface<PlatformLocaleService, IPlatformLocaleService>();
            CompositionRoot.RegisterSingleInstanceAsInterface<PlatformDisplayHelper, IPlatformDisplayHelper>();
            CompositionRoot.RegisterTransientAsInterface<SystemNavigationService, ISystemNavigationService>();
            CompositionRoot.RegisterSingleInstanceAsInterface<PlatformLoadingDialog, ILoadingDialog>();
            CompositionRoot.RegisterTransientAsInterface<RendererHelper, IRendererHelper>();
            CompositionRoot.RegisterSingleInstanceAsInterface<NotificationsCleaner, INotificationsCleaner>();
            CompositionRoot.RegisterTransientAsInterface<PlatformIDeviceInfo, IDeviceInfo>();
            // Resolving the display helper here creates its single instance during registration
            // rather than on first use.
            CompositionRoot.Resolve<IPlatformDisplayHelper>();
        }
    }
}
