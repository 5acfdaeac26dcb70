/*
 * Popup base that takes its flow direction from LayoutEx and resolves navigation from
 * CompositionRoot on each access, without caching it.
 */
using Rg.Plugins.Popup.Pages;
using SylaLia.V2.Services;
using Rg.Plugins.Popup.Services;

namespace SylaLia.V2.Views
{
    public class BasePopup : PopupPage
    {
        protected INavigationService NavigationService => ResolveService<INavigationService>();

        protected static TService ResolveService<TService>() where TService : class => CompositionRoot.Resolve<TService>();

        public BasePopup()
        {
            FlowDirection = LayoutEx.FlowDirection;
        }

        protected override bool OnBackgroundClicked()
        {
            NavigationService.Navigate(NavigationRequest.Pop(this));
            // Returning false leaves removal to the pop request above.
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
