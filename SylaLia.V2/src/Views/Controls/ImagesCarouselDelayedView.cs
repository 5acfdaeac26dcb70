/*
 * Reserves height for a carousel of image attachments and shows a spinner until a fixed delay
 * passes, then puts an ImagesCarouselView over the same collection. Assigning Images calls
 * Subscribe, which resets the spinner, drops earlier subscriptions and starts two independent
 * streams. One stream watches each attachment's FileInfo and sets HeightRequest from the smallest
 * aspect ratio. The other is the delay timer that swaps in the carousel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views.ItemTemplates.Attachments;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class ImagesCarouselDelayedView : ContentView
    {
        private const int indicatorSize = 32;
        /// <summary>
        /// Floor for the aspect ratio used in the height division, which caps the height at ten
        /// times the image width, for example 3000 for a width of 300.
        /// </summary>
        private const double MinAspectRatio = 0.1; //Минимальный коэффициент соотношения сторон изображения.

        /// <summary>
        /// These hold the pending carousel timer and the FileInfo height subscription, and both are
        /// disposed and replaced on every Subscribe call.
        /// </summary>
        private IDisposable timerDisposable;
        private IDisposable imagesDisposable;
        private ActivityIndicator indicator;
        /// <summary>
        /// Chosen once per process by device performance in the static constructor, with the same
        /// values as ImageDelayedView.
        /// </summary>
        private static TimeSpan delay;
        
        /// <summary>
        /// Вложения.
        /// </summary>
        public static readonly BindableProperty ImagesProperty =
            BindableProperty.Create(
                nameof(Images),
                typeof(ICollection<AttachmentVm>),
                typeof(ImagesCarouselDelayedView),
                defaultValue: Array.Empty<AttachmentVm>(),
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnImagesPropertyChanged);
        
        /// <summary>
        /// Вложения.
        /// </summary>
        public ICollection<AttachmentVm> Images
        {
            get => (ICollection<AttachmentVm>)GetValue(ImagesProperty);
            set => SetValue(ImagesProperty, value);
        }

        public ImagesCarouselDelayedView()
        {
            // 64 equals the 32-unit spinner plus its 16-unit top and bottom margins, so the
            // placeholder fits exactly. It stays until a non-default Images value is assigned,
            // because only that raises propertyChanged.
            HeightRequest = 64;
            Content = indicator = new ActivityIndicator
            {
                HeightRequest = indicatorSize,
                WidthRequest = indicatorSize,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, Math.Round(indicatorSize / 2d, 0))
            };
        }

        static ImagesCarouselDelayedView()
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

        private static void OnImagesPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((ImagesCarouselDelayedView) bindable).Subscribe(newvalue as ICollection<AttachmentVm>);
        }
        
        private void Subscribe(ICollection<AttachmentVm> imageAttachments)
        {
            // Shows the spinner again whenever the collection is replaced; a null or empty
            // collection leaves it showing. The previous collection's height updates and pending
            // carousel are dropped.
            Content = indicator;
            imagesDisposable?.Dispose();
            timerDisposable?.Dispose();

            if (imageAttachments.IsNullOrEmpty())
            {
                return;
            }

            // FileInfo values, the current ones included, count when they are not default, and
            // changes within 50 ms of each other are merged into one height update.
            imagesDisposable = imageAttachments
                .AsObservableChangeSet()
                .WhenPropertyChanged(a => a.FileInfo, notifyOnInitialValue: true)
                .Where(pv => !pv.Value.IsDefault())
                .Throttle(TimeSpan.FromMilliseconds(50))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Example: loaded ratios of 1.5 and 0.75 give a minimum of 0.75, so with a
                    // width of 300 the height is 400, which fits the tallest image. Attachments
                    // whose FileInfo is still default are skipped.
                    var height = Math.Max(MinAspectRatio,
                        //Минимальное соотношение сторон всех вложений. 
                        imageAttachments
                            .Where(d => !d.FileInfo.IsDefault())
                            .Min(i => i.FileInfo.AspectRatio));

                    HeightRequest = LayoutEx.QuestionImageWidth / height;
                });

            // This timer does not wait for the height stream, and only the delay gives the height
            // updates time to arrive before the carousel is shown.
            timerDisposable = Observable.Timer(delay)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    //Карусель только после того, как определится высота изображения.
                    Content = new ImagesCarouselView()
                    {
                        Images = imageAttachments
                    };
                });
        }
    }
}
