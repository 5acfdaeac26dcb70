/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * builds the page from that markup.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Fabs;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Styles;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Attachments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Campus.Common.SharedHelpers.Resources.Localize;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestDetailsPage
    {
        public TestDetailsPage()
        {
            // Builds the elements declared in XAML; named elements stay null until this runs, so
            // any later constructor code must come after it.
            InitializeComponent();
        }
    }
}
