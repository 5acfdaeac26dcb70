/*
 * Backs a XAML-compiled resource dictionary; its constructor calls InitializeComponent to load the
 * entries declared in the paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleEventsStyles : ResourceDictionary
    {
        public ScheduleEventsStyles()
        {
            InitializeComponent();
        }
    }
}
