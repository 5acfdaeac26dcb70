/*
 * Opens the application's page in the system settings.
 */
namespace SylaLia.V2.Services.PlatformServices
{
    public interface ISystemNavigationService
    {
        void NavigateToAppSettings();
    }
}
