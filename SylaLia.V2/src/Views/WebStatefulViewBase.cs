/*
 * Abstract base for the web views. Url is bound one-way into the view, and State flows back to the
 * binding source. CreateWebView returns SafariWebView on iOS and WebStatefulView elsewhere.
 * Callers are expected to call Activate, and derived types decide what it starts.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public abstract class WebStatefulViewBase : ContentView
    {
        /// <summary>
        /// OneWayToSource: values the view assigns are pushed to the bound property. State is null
        /// until first assigned.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create(
            nameof(State),
            typeof(WebNavigationState),
            typeof(WebStatefulViewBase),
            null, BindingMode.OneWayToSource);

        /// <summary>
        /// Every change forwards the new value as a string to OnUrlPropertyChanged. The base does
        /// nothing with it, and SafariWebView does not override it.
        /// </summary>
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(
            nameof(Url),
            typeof(string),
            typeof(WebStatefulViewBase),
            string.Empty, BindingMode.OneWay, propertyChanged: (bindable, value, newValue) 
                => (bindable as WebStatefulViewBase)?.OnUrlPropertyChanged(newValue?.ToString()));

        public abstract IDisposable Activate();

        public static WebStatefulViewBase CreateWebView()
        {
            if (DeviceInfo.Platform != DevicePlatform.iOS)
            {
                return new WebStatefulView();
            }

            return new SafariWebView();
        }

        public WebNavigationState State
        {
            get => (WebNavigationState) GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        public string Url
        {
            get => (string) GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public virtual void OnUrlPropertyChanged(string url)
        {
        }
    }
}
