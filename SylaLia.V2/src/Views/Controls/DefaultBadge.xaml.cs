/*
 * A BoxView whose appearance comes from its compiled XAML, which InitializeComponent loads in the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultBadge : BoxView
    {
        public DefaultBadge()
        {
            InitializeComponent();
        }
    }
}
