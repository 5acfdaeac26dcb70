/*
 * On iOS, a platform component reports to this view through the ISafariWebViewDelegate callbacks,
 * and the view turns those calls into State updates. Activate only publishes Navigating for the
 * current Url and hands back an empty disposable, so there is nothing to tear down. Each callback
 * replaces State with a fresh instance.
 */
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class SafariWebView : WebStatefulViewBase, ISafariWebViewDelegate
    {
        public event Action Dismiss;
        public event Action<bool> InitialLoadCompleted;

        public override IDisposable Activate()
        {
            State = WebNavigationState.From(WebNavigationType.Navigating, Url);
            return Disposable.Empty;
        }

        /// <summary>
        /// Dismiss handlers run before State changes, so they still see the earlier state.
        /// </summary>
        public void OnDismiss()
        {
            Dismiss?.Invoke();
            State = WebNavigationState.From(WebNavigationType.UserDismiss);
        }

        public void OnEscape()
        {
            State = WebNavigationState.From(WebNavigationType.Navigating, Url);
        }

        /// <summary>
        /// Handlers get the raw success flag first. State then becomes Navigated or Faulted for the
        /// unchanged Url.
        /// </summary>
        public void OnLoaded(bool didLoadSuccessfully)
        {
            InitialLoadCompleted?.Invoke(didLoadSuccessfully);
            State = new WebNavigationState
            {
                Type = didLoadSuccessfully ? WebNavigationType.Navigated : WebNavigationType.Faulted,
                Url = Url
            };
        }

        /// <summary>
        /// State carries the redirect target while the Url property keeps the original address.
        /// </summary>
        public void OnRedirected(string url)
        {
            State = new WebNavigationState
            {
                Type = WebNavigationType.Navigated,
                Url = url
            };
        }
    }
}
