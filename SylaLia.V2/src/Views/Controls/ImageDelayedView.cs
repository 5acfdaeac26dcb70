/*
 * Shows an image from a cached local file after a short delay and displays a spinner sized to the
 * image's final height until then. Setting ImageInfo calls UpdateContent. UpdateContent cancels
 * any pending timer and clears the view if the file is absent. Otherwise it reserves height from
 * the aspect ratio and starts an Rx timer that swaps the spinner for the image on the main thread.
 */
using System;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Services.PlatformServices;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class ImageDelayedView : ContentView
    {
        private const int indicatorSize = 32;

        private ActivityIndicator indicator = new ActivityIndicator();
        private IDisposable timerDisposable;
        /// <summary>
        /// Shared by all instances and fixed once per process by the static constructor: 1500 ms on
        /// low-performance devices, 350 ms on high-performance ones, and 700 ms otherwise.
        /// </summary>
        private static TimeSpan delay;

        public static readonly BindableProperty ImageInfoProperty =
            BindableProperty.Create(
                nameof(ImageInfo),
                typeof(CachedFileInfo),
                typeof(ImageDelayedView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnFilePathChanged);

        public CachedFileInfo ImageInfo
        {
            get => (CachedFileInfo)GetValue(ImageInfoProperty);
            set => SetValue(ImageInfoProperty, value);
        }

        static ImageDelayedView()
        {
            switch (PerformanceEx.Performance)
            {
                case DevicePerformance.Low:
                    delay = TimeSpan.FromMilliseconds(1500);
                    break;
                case DevicePerformance.High:
                    delay = TimeSpan.FromMilliseconds(350);
                    break;
                default:
                    delay = TimeSpan.FromMilliseconds(700);
                    break;
            }
        }

        private static void OnFilePathChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((ImageDelayedView)bindable).UpdateContent(newvalue as CachedFileInfo);
        }

        private void UpdateContent(CachedFileInfo info)
        {
            // Cancels the previous image's timer, so an older file cannot replace the content
            // after ImageInfo changes.
            timerDisposable?.Dispose();
            
            // Если файла нет, то пропускаем группу, так как файл придет позже.
            if (string.IsNullOrWhiteSpace(info?.LocalPath)
                || !System.IO.File.Exists(info.LocalPath))
            {
                Content = null;
                return;
            }

            // Example: a width of 300 and an aspect ratio of 1.5 give a height of 200. The margin
            // (200 - 32) / 2 = 84 then centres the 32-unit spinner vertically.
            var imageheight = LayoutEx.QuestionImageWidth / info.AspectRatio;

            HeightRequest = imageheight;
            indicator.IsRunning = true;
            indicator.Margin = new Thickness(0, imageheight > indicatorSize 
                ? (imageheight - indicatorSize) / 2 : 0);
            Content = indicator;
            timerDisposable = Observable.Timer(delay)
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    var image = new Image()
                    {
                        IsAnimationPlaying = true
                    };
                    indicator.IsRunning = false;
                    Content = image;
                    image.Source = new FileImageSource()
                    {
                        File = info?.LocalPath
                    };
                });
        }
    }
}
