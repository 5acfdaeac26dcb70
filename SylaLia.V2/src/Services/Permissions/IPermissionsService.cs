/*
 * Checks and requests runtime permissions through Xamarin.Essentials for the camera, the
 * microphone or any BasePermission type, with an option to open settings.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SylaLia.V2.Services.Permissions
{
    public interface IPermissionsService
    {
        Task<bool> CheckAndRequestCameraAsync(bool needOpenSettings = false);
        Task<bool> CheckAndRequestMicAsync(bool needOpenSettings = false);

        Task<bool> CheckAndRequestAsync<T>(bool needOpenSettings, string info, string infoGoToSettings)
            where T : Xamarin.Essentials.Permissions.BasePermission, new();
    }
}
