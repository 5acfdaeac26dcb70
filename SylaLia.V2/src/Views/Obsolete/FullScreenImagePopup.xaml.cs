using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Obsolete
{
    /// <inheritdoc />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullScreenImagePopup
    {
        private string _url;
        /// <summary>
        /// Gets and sets the src and forces a repaint
        /// </summary>
        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                // A new FileImageSource is built on every set, so assigning the same path again
                // still reloads the image.
                image.Source = new FileImageSource { File = _url };
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public FullScreenImagePopup()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Removes this page directly through the popup plugin, not through the app's
            // navigation service.
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// Lets the back button close the popup.
        /// </summary>
        /// <returns>false</returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the back press unhandled, so the default back behaviour
            // closes the popup.
            return false;
        }
    }
}
