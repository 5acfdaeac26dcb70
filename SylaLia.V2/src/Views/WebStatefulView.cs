/*
 * Wraps a Xamarin.Forms WebView. Activate merges its Navigated and Navigating events, converts
 * them to WebNavigationState and writes them to State on the main thread, then loads Url.
 * Disposing the returned lifetime ends the subscription and clears the source. Before the first
 * Activate, Url changes are not loaded; Activate picks up the current Url.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using Serilog;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class WebStatefulView : WebStatefulViewBase
    {
        private readonly WebView webView;
        private CompositeDisposable activatedLifetime;

        public WebStatefulView()
        {
            webView = new WebView();
            Content = webView;
        }

        public override void OnUrlPropertyChanged(string url)
        {
            if (activatedLifetime != null && !string.IsNullOrEmpty(url))
            {
                webView.Source = (WebViewSource) url;
            }
        }

        public override IDisposable Activate()
        {
            // Re-activation disposes the previous subscriptions, so each event is handled only
            // once.
            activatedLifetime?.Dispose();

            activatedLifetime = new CompositeDisposable();

            // Navigated is throttled over 250 ms on the task pool, so a burst yields only its last
            // event. Navigating passes straight through once default-event args are dropped.
            // ObserveOn brings both back to the main thread before State, a bindable property, is
            // set.
            Observable.Merge(
                    webView.Events().Navigated
                        .LogDebug(a => $"Navigating: {a.NavigationEvent} - {a.Url}")
                        .Select(a => (WebNavigationState) a)
                        .Throttle(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler),
                    webView.Events().Navigating
                        .Where(a => !a.NavigationEvent.IsDefaultStruct())
                        .LogDebug(a => $"Navigating: {a.NavigationEvent} - {a.Url}")
                        .Select(a => (WebNavigationState) a)
                )
                .LogDebug(a => $"Navigating: {a.Type} - {a.Url}")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(s => State = s)
                .DisposeWith(activatedLifetime);

            webView.Source = (WebViewSource) Url;
            // Clearing the source on disposal unloads the page.
            activatedLifetime.Add(Disposable.Create(
                () => { webView.Source = null; }));

            return activatedLifetime;
        }
    }
}
