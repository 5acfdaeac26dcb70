/*
 * Passes toast show and hide requests to the toast holder that the navigation service currently
 * exposes.
 */
using System;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Views;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace SylaLia.V2.Services.AlertPresenter
{
    public class ToastPresenter: IToastPresenter
    {
        private readonly INavigationService navigationService;

        public ToastPresenter(INavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public void Show(string text, ToastType type, TimeSpan? showTime = null)
        {
            // The null-conditional call makes both methods do nothing while no holder is set. Show
            // wraps its arguments in a ToastRequest with no icon.
            navigationService.ToastHolder?.ShowToast(new ToastRequest(text, type, showTime));
        }
        
        public void Hide()
        {
            navigationService.ToastHolder?.HideToast();
        }
    }
}
