/*
 * Code-behind for a results page on a front layer. It fades the summary panels as the layer is
 * panned and resets the scroll position when the layer is panned down. The subscriptions are made
 * on activation and disposed with it.
 */
using Campus.Common.SharedHelpers;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.Views.Backdrop;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestResultsLightPage : FrontLayerPage<TestResultsPageVm>
    {
        public TestResultsLightPage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The anchor span is read once per activation, so later changes to PanAnchors do
                // not affect it.
                double fullInfoPanBase = PanAnchors[1] - PanAnchors[0];
                // Example: with anchors 0 and 400 and y = 100, (400 - 100) / 400 = 0.75, which is
                // clamped to 0..1 and then eased with CubicOut.
                this.WhenAnyValue(p => p.FrontLayout.TranslationY)
                    .Where(_ => fullInfoPanBase != 0.0) // Divide by 0
                    .Select(y => Math.Max(0.0, Math.Min(1.0, (PanAnchors[1] - y) / fullInfoPanBase)))
                    .Select(x => Easing.CubicOut.Ease(x))
                    .Subscribe(opacity =>
                    {
                        EventSummaryView.Opacity = opacity;
                        FullInfoPanRangeContainer.Opacity = opacity;
                    })
                    .DisposeWith(d);

                // Each downward pan intention jumps the scroll view back to the top without
                // animation.
                TranslationCommand
                    .Where(x => x == PanIntention.Down)
                    .Subscribe(async _ =>
                    {
                        await mainScrollView.ScrollToAsync(0.0, 0.0, false);
                    })
                    .DisposeWith(d);
            });
        }

        public override void SetCompensation(double translation)
        {
            // Offsets the scroll content by the bottom safe height less the layer's current
            // translation.
            panelScrollContent.SetCompensation(LayoutEx.HeightBottomSafe - translation, LayoutLevel.Main);
        }
    }
}
