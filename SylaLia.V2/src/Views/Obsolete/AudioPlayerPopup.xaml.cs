/*
 * Closes this popup through the app's navigation service when its background is tapped or the back
 * button is pressed; both routes share ClosePopup, which asks for this page to be popped.
 */
using System.Threading.Tasks;
using SylaLia.V2.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Obsolete
{
    /// <inheritdoc />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioPlayerPopup : PopupPage, IBasePage
    {
        /// <summary>
        /// ctor
        /// </summary>
        public AudioPlayerPopup()
        {
            InitializeComponent();

            BackgroundClicked += (sender, args) =>
            {
                ClosePopup();
            };
        }

        private void ClosePopup()
        {
            CompositionRoot.Resolve<INavigationService>().Navigate(NavigationRequest.Pop(this));
        }

        /// <inheritdoc />
        protected override bool OnBackButtonPressed()
        {
            ClosePopup();
            // Returning true marks the back press as handled, so the page is closed only by the
            // navigation pop.
            return true;
        }

        /// <inheritdoc />
        public Task OnPoppedFromStack()
        {
            return Task.CompletedTask;
        }
    }
}
