/*
 * Declares a single operation that clears all notifications.
 */
namespace SylaLia.V2.Services.Notifications
{
    public interface INotificationsCleaner
    {
        void ClearAll();
    }
}
