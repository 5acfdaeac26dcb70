using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorizationPage : BasePage<AuthorizationVm>
    {
        /// <summary>
        /// Bound through x:Static in the XAML, read once at load.
        /// </summary>
        public static double EntryFrameHeight = 116;
        public static double BottomGridHeight = 64;

        public AuthorizationPage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                SetStatusBarTone(StatusBarTone.Dark);

                // IsExecuting reports false as well; filtering to true refocuses the code field
                // once per request start, marshalled to the main thread.
                ViewModel?.RequestCodeCommand.IsExecuting.Where(b => b).Subscribe(_ => Device.BeginInvokeOnMainThread(() => { CodeFrame?.CodeEntryFocus(); })).DisposeWith(d);

                // Matches a Phone-then-Code pair in AuthorizationStage, which the description
                // gives as stepping back to the phone stage. Fires only on that transition, not on
                // the first value.
                ViewModel?.WhenAnyValue(p => p.AuthStage).WhereLastTwo(t => t.Item1 == AuthorizationStage.Phone && t.Item2 == AuthorizationStage.Code).Subscribe(_ => Device.BeginInvokeOnMainThread(
                    () => { CodeFrame?.CodeEntryFocus(); })).DisposeWith(d);
            });
        }

    }
}
