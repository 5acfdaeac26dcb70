/*
 * View model for a camera overlay that captures one photo and returns its bytes to the caller
 * through the supplied TaskCompletionSource. PhotoCommand takes bytes from a CameraView into
 * PhotoData on the main thread, and PhotoSource and PhotoIsSet are derived from PhotoData. Cancel,
 * Reset and Use each do nothing once the task has finished, and Cancel and Use are passed to
 * HideWith while the view model is activated. Disposing Lifetime cancels the task if it is still
 * pending.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SylaLia.Plugin.CameraView;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Xamarin.Forms;

namespace SylaLia.V2.Services.Media.Camera
{
    public class CameraOverlayVm : BaseOverlayVm, IDisposable
    {
        public readonly CompositeDisposable Lifetime = new CompositeDisposable();
        [ObservableAsProperty] public bool IsBusy { get; }
        [ObservableAsProperty] public ImageSource PhotoSource { get; }
        [ObservableAsProperty] public bool PhotoIsSet { get; }
        [Reactive] public byte[] PhotoData { get; set; }
        [Reactive] public bool CameraIsBusy { get; set; }
        public ReactiveCommand<CameraView, byte[]> PhotoCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelCommand { get; }
        public ReactiveCommand<Unit, Unit> ResetCommand { get; }
        public ReactiveCommand<Unit, Unit> UseCommand { get; }

        public CameraOverlayVm(TaskCompletionSource<byte[]> tcs)
        {
            this.WhenActivated(d =>
            {
                d.Add(this.HideWith(CancelCommand, UseCommand));
            });
                        
            CameraView.SetErrorTracker(ex => LoggerEx.Error(Log.Logger, ex));
            
            PhotoCommand = ReactiveCommand.CreateFromTask<CameraView,byte[]>(view => view.CapturePhoto());
            // Capture results are moved to the main thread before being stored, and capture errors
            // are logged.
            PhotoCommand
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(data => PhotoData = data, ex => LoggerEx.Error(Log.Logger, ex));
            
            var photoIsSet = this.WhenAnyValue(p => p.PhotoData).Select(x => x != null && x.Length > 0);
            // Cancel stays disabled while a capture is running.
            var photoCommandIsNotExecuting = PhotoCommand.IsExecuting.Select(x => !x);
            CancelCommand = ReactiveCommand.Create(() =>
            {
                // A TaskCompletionSource task starts in WaitingForActivation, and every later
                // status is a finished one. So once a result is set or the task is cancelled,
                // these commands do nothing.
                if (tcs.Task.Status > TaskStatus.WaitingForActivation) return;
                PhotoData = null;
                tcs.TrySetCanceled();
            }, photoCommandIsNotExecuting);
            ResetCommand = ReactiveCommand.Create(() =>
            {
                if (tcs.Task.Status > TaskStatus.WaitingForActivation) return;
                PhotoData = null;
            }, photoIsSet);
            UseCommand = ReactiveCommand.Create(() =>
            {
                if (tcs.Task.Status > TaskStatus.WaitingForActivation) return;
                tcs.TrySetResult(PhotoData);
            }, photoIsSet);
            
            // IsBusy is true while any of the four commands is executing.
            var isBusy = Observable.CombineLatest(
                PhotoCommand.IsExecuting,
                CancelCommand.IsExecuting,
                ResetCommand.IsExecuting,
                UseCommand.IsExecuting,
                (b1, b2, b3, b4) => b1 || b2 || b3 || b4);
            
            isBusy.ToPropertyEx(this, x => x.IsBusy).DisposeWith(Lifetime);
            
            this.WhenAnyValue(p => p.PhotoData)
                .Select(x =>
                {
                    if (x == null || x.Length == 0)
                        return null;
                    
                    // A new MemoryStream is created each time the factory is called, so the image
                    // can be loaded more than once.
                    return ImageSource.FromStream(() => new System.IO.MemoryStream(PhotoData));
                })
                .ToPropertyEx(this, vm => vm.PhotoSource)
                .DisposeWith(Lifetime);

            photoIsSet.ToPropertyEx(this, vm => vm.PhotoIsSet).DisposeWith(Lifetime);
            
            // TrySetCanceled has no effect if the task already finished, so disposing after Use
            // keeps the photo result.
            Lifetime.Add(Disposable.Create(() => tcs?.TrySetCanceled()));
        }

        public void Dispose()
        {
            Lifetime?.Dispose();
        }
    }
}
