/*
 * Checks and requests runtime permissions through Xamarin.Essentials, showing explanation dialogs
 * and, on request, a prompt that leads to the app's system settings. The camera and microphone
 * entry points run the shared routine on the main thread with their own localized texts. Any
 * exception inside the routine is logged and reported as false.
 */
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.PlatformServices;
using Campus.Common.SharedHelpers.Resources;
using Serilog;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SylaLia.V2.Services.Permissions
{
	public class PermissionsService : IPermissionsService
	{
		readonly ISystemNavigationService _systemNavigationService;
		readonly IDialogService           _dialogService;

		public PermissionsService(
			ISystemNavigationService systemNavigationService,
			IDialogService           dialogService
		) {
			_systemNavigationService = systemNavigationService;
			_dialogService           = dialogService;
		}

		public async Task<bool> CheckAndRequestCameraAsync(bool needOpenSettings = false) =>
				await MainThread.InvokeOnMainThreadAsync(async () =>
				await CheckAndRequestAsync<Xamarin.Essentials.Permissions.Camera>(needOpenSettings, Localize.CameraPermission, Localize.CameraSettingsPermission)
			);

		public async Task<bool> CheckAndRequestMicAsync(bool needOpenSettings = false) =>
				await MainThread.InvokeOnMainThreadAsync(async () =>
				await CheckAndRequestAsync<Xamarin.Essentials.Permissions.Microphone>(needOpenSettings, Localize.MicrophonePermission, Localize.MicrophoneSettingsPermission)
			);

		/// <summary>
		/// Returns true only when the final status is Granted; info is shown as a rationale, and
		/// infoGoToSettings is used in the settings prompt when needOpenSettings is true.
		/// </summary>
		public async Task<bool> CheckAndRequestAsync<T>(bool needOpenSettings, string info, string infoGoToSettings) where T : Xamarin.Essentials.Permissions.BasePermission, new()
		{
			try {
				PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<T>();
				if (status == PermissionStatus.Granted) {
					return true;
				}

				// On iOS a Denied status is final here: no new request is made, and the method can
				// only offer the settings prompt.
				if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS) {
					if (needOpenSettings) {
						await OpenNavigateSettingsPopup(infoGoToSettings);
					}
					return false;
				}

				// The rationale alert is awaited before the system request, so the user sees the
				// explanation first.
				if (Xamarin.Essentials.Permissions.ShouldShowRationale<T>()) {
					await _dialogService.DisplayAlert(info, "", Localize.Ok, "");
				}

				status = await Xamarin.Essentials.Permissions.RequestAsync<T>();

				// On Android a Denied result while ShouldShowRationale is now false means the
				// system will not show a rationale again, so only the settings prompt is offered.
				if (needOpenSettings && status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.Android && !Xamarin.Essentials.Permissions.ShouldShowRationale<T>()) {
					await OpenNavigateSettingsPopup(infoGoToSettings);
				}
				return status == PermissionStatus.Granted;
			}
			catch (Exception ex) {
				LoggerEx.Error(Log.Logger, ex, nameof(CheckAndRequestAsync));
				return false;
			}
		}
		
		/// <summary>
		/// App settings open only when the alert returns true; any other result just closes the
		/// prompt.
		/// </summary>
		async Task OpenNavigateSettingsPopup(string infoGoToSettings)
		{
			if (await _dialogService.DisplayAlert(infoGoToSettings, "", Localize.Cancel, Localize.Settings)) {
				_systemNavigationService.NavigateToAppSettings();
			}
		}
	}
}
