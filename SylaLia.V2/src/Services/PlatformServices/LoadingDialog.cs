/*
 * Keeps the state of a loading indicator, while subclasses draw it by overriding Refresh. It can
 * be shown at once, after a delay via an Rx timer observed on the main-thread scheduler, or with
 * fixed text that ignores later changes to Text. Hide cancels a pending delayed show rather than
 * hiding when one is waiting.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;

namespace SylaLia.V2.Services.PlatformServices
{
    public abstract class LoadingDialog : ILoadingDialog
    {
        /// <summary>
        /// True while the shown text follows Text; Show(String) sets it false, so later Text
        /// changes are stored but not displayed until Show() is called again.
        /// </summary>
        private bool changedtext = true;
        /// <summary>
        /// The text subclasses display in Refresh; it can differ from Text after Show(String).
        /// </summary>
        protected string currentText;
        private string text;

        private IDisposable loadingShowDelay;
        private bool disposedValue;

        public virtual String Text
        {
            get => text;
            set
            {
                if (text == value)
                    return;
                
                text = value;
                if (changedtext == false)
                    return;

                if (IsShowing)
                {
                    currentText = value;
                    Refresh();
                }
            }
        }

        public Boolean IsShowing { get; protected set; }

        /// <summary>
        /// While a delayed show is pending, only the timer is cancelled and IsShowing and Refresh
        /// are left alone; otherwise the dialog is marked hidden and redrawn.
        /// </summary>
        public void Hide()
        {
            if (loadingShowDelay != null)
            {
                loadingShowDelay?.Dispose();
                loadingShowDelay = null;
            }
            else
            {
                IsShowing = false;
                Refresh();
            }
        }

	    public void Show(int delay)
        {
            // Calling again before the timer fires disposes the earlier timer and replaces the
            // field.
            loadingShowDelay?.Dispose();
            // Delay is in milliseconds, e.g. Show(300) followed by Hide() at 100 ms shows nothing;
            // the field is cleared after firing so a later Hide takes the hiding branch.
            loadingShowDelay = Observable.Timer(TimeSpan.FromMilliseconds(delay))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    Show();
                    loadingShowDelay = null;
                });
        }

        public void Show()
        {
            changedtext = true;
            currentText = Text;
            IsShowing = true;
            Refresh();
        }

        public void Show(String text)
        {
            changedtext = false;
            currentText = text;
            IsShowing = true;
            Refresh();
        }

        protected virtual void Refresh() { }

        /// <summary>
        /// The disposedValue guard makes repeated Dispose calls hide only once.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Hide();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
