using SylaLia.V2.Interfaces;
using SylaLia.V2.RestClient.Enums;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;

namespace SylaLia.V2.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WidgetView : Frame
{
    public WidgetView()
    {
        // Named XAML elements stay null until this loads the markup.
        InitializeComponent();
    }
}
