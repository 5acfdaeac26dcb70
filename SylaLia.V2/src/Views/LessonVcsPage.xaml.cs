/*
 * While active, the page sets a dark status bar whenever the view model's state is Connected,
 * falls back to the tone from LayoutParameter otherwise, and activates its WebView.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views {
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonVcsPage : HeaderPage<LessonVcsVm> {
        
        public LessonVcsPage() {
            this.InitializeComponent();
            // Both subscriptions are disposed with d, so they stop on deactivation and are set up
            // again on each activation.
            this.WhenActivated(d =>
            {
                    (from s in this.WhenAnyValue(p => p.ViewModel.State)
                        select (s == VcsState.Connected) into connected
                        select connected).ObserveOn(RxApp.MainThreadScheduler).Subscribe(connected =>
                    {
                        // Runs on the main thread; a null LayoutParameter passes a null tone.
                        this.SetStatusBarTone(
                            connected
                            ? StatusBarTone.Dark
                            : this.LayoutParameter?.StatusBarTone
                        );
                    }).DisposeWith(d);
                    this.WebView.Activate().DisposeWith(d);
            });
        }
    }
}
