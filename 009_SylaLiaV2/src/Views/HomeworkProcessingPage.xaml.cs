using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkProcessingPage : HeaderPage<HomeworkProcessingVm>
    {
        public HomeworkProcessingPage()
        {
            InitializeComponent();

            // Disposed when the page deactivates; each new activation subscribes again, so "first"
            // means first per activation.
            this.WhenActivated(disposable =>
            {
                // Take(1) ends the stream after the first download start. Delay runs on a
                // background scheduler, so ObserveOn brings the callback back to the UI thread.
                ViewModel.DownloadFilesCommand.IsExecuting
                         .Where(b => b)
                         .Take(1)
                         .Delay(TimeSpan.FromMilliseconds(500))
                         .ObserveOn(RxApp.MainThreadScheduler)
                         .Subscribe(_ =>
                         {
                         })
                         .DisposeWith(disposable);
            });
        }
    }
}
