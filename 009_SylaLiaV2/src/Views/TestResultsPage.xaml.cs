using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.Common;
using SylaLia.V2.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestResultsPage : FrontLayerPage<TestResultsPageVm>
    {
        public TestResultsPage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The anchors are read once per activation, so later anchor changes are not seen
                // until the page is activated again.
                var fullInfoPanBase = PanAnchors[1] - PanAnchors[0];

                // Opacity is 1 at PanAnchors[0] and 0 at PanAnchors[1], clamped, then eased. With
                // anchors 0 and 400, y = 100 gives 0.75 before easing. The zero check stops a
                // division by zero when both anchors are equal.
                this.WhenAnyValue(p => p.FrontLayout.TranslationY)
                    .Where(_ => fullInfoPanBase != 0)
                    .Select(y => Math.Max(0, Math.Min(1, (PanAnchors[1] - y) / fullInfoPanBase)))
                    .Select(x => Easing.CubicOut.Ease(x))
                    .Subscribe(opacity =>
                    {
                        EventSummaryView.Opacity = opacity;
                        FullInfoPanRangeContainer.Opacity = opacity;
                    })
                    .DisposeWith(d);
            });
        }

        public override void SetCompensation(double translation)
        {
            // The padding shrinks as the panel moves down. With a safe bottom of 34 and a
            // translation of 20, the padding is 14.
            panelScrollContent.SetCompensation(LayoutEx.HeightBottomSafe - translation, Views.Layouts.LayoutLevel.Main);
        }
    }
}
