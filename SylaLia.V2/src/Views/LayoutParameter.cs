/*
 * Settings read by HeaderPage to place background, header and content and to set the status bar
 * tone.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class LayoutParameter
    {
        public View Background { get; set; }

        public View Header { get; set; }

        public double HeaderSpacing { get; set; }

        public bool ExcludeBottomSafeArea { get; set; }
        public StatusBarTone StatusBarTone { get; set; }
    }
}
