using System.Reactive.Linq;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Config;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
    }
}
