using System;
using System.Linq;
using System.Reactive.Disposables;
using SylaLia.Core.Services;
using SylaLia.V2.Views.SeparatedViews.Widgets;
using SylaLia.V2.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SylaLia.V2.Helpers;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamanimation;
using SylaLia.V2.Services;
using SylaLia.V2.Views.SeparatedViews.WidgetSubviews;
namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
        public WidgetView()
        {

#if DEBUG
            Widgets.ItemsSource = UiStateService.WidgetsSettings.Value.Reverse().ToList();
#else
            Widgets.ItemsSource = UiStateService.WidgetsViewState.Value?.ToList();
#endif

        }
    }
}
