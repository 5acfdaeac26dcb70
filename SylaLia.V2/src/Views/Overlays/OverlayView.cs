/*
 * Builds each overlay as a Grid frame that holds a background, an optional grip and the overlay
 * content. The order of these depends on whether the overlay hangs from the top or rises from the
 * bottom. ChangeState switches the pan layer on and off and pushes the state into a
 * BehaviorSubject. When the view model is a BaseOverlayVm, that subject feeds its OverlayState.
 * ViewModel and BindingContext are kept equal in both directions, and the frame is rebuilt
 * whenever Options or OverlayContent is set.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Overlays
{
    /// <summary>
    /// Base of every overlay: wraps OverlayContent in a frame with an optional grip, as Options
    /// say, and reports its state to a BaseOverlayVm view model.
    /// </summary>
    [ContentProperty(nameof(OverlayContent))]
    public class OverlayView<TVm> : ContentView, IBaseOverlay<TVm>, IViewFor<TVm>, IActivatableView
        where TVm : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TVm),
            typeof(OverlayView<TVm>),
            propertyChanged: OnViewModelChanged);

        /// <summary>
        /// Setting Options or OverlayContent rebuilds the whole frame through SetupLayout. Changes
        /// to an options object's properties after it has been set are not picked up.
        /// </summary>
        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(
            nameof(Options),
            typeof(OverlayOptions),
            typeof(OverlayView<TVm>),
            propertyChanged: (b, o, n) => ((OverlayView<TVm>)b).SetupLayout());

        public static readonly BindableProperty OverlayContentProperty = BindableProperty.Create(
            nameof(OverlayContent),
            typeof(View),
            typeof(OverlayView<TVm>),
            propertyChanged: (b, o, n) => ((OverlayView<TVm>)b).SetupLayout());

        /// <summary>
        /// True by default, so a hidden overlay leaves the holder and is disposed.
        /// </summary>
        public static readonly BindableProperty RemoveOnHideProperty = BindableProperty.Create(
            nameof(RemoveOnHide),
            typeof(bool),
            typeof(OverlayView<TVm>),
            true);

        /// <summary>
        /// A BehaviorSubject, so a view model attached later first receives the current state, not
        /// only the states that follow.
        /// </summary>
        readonly BehaviorSubject<OverlayState> state = new BehaviorSubject<OverlayState>(OverlayState.Init);
        readonly CompositeDisposable disposables = new CompositeDisposable();
        readonly Grid frame = new Grid { RowSpacing = 0 };
        /// <summary>
        /// Set by the first Dispose call. Later calls return early, and CanShow reports false from
        /// then on.
        /// </summary>
        bool disposed;

        public TVm ViewModel
        {
            get => (TVm)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A value that is not a TVm throws InvalidCastException here.
            set => ViewModel = (TVm)value;
        }

        object IBaseOverlay.ViewModel => ViewModel;

        public OverlayOptions Options
        {
            get => (OverlayOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public View OverlayContent
        {
            get => (View)GetValue(OverlayContentProperty);
            set => SetValue(OverlayContentProperty, value);
        }

        public bool RemoveOnHide
        {
            get => (bool)GetValue(RemoveOnHideProperty);
            set => SetValue(RemoveOnHideProperty, value);
        }

        public Func<Task> HideRequest { get; set; }

        public PanLayer PanLayer { get; private set; }

        public View View => this;

        /// <summary>
        /// Measures the frame against LayoutEx.Width and LayoutEx.Height, margins included, and
        /// returns the requested height. It is measured afresh on every read.
        /// </summary>
        public double ShowTranslation => frame.Measure(LayoutEx.Width, LayoutEx.Height, MeasureFlags.IncludeMargins).Request.Height;

        public OverlayView()
        {
            // Setting Options here runs SetupLayout once, so the frame gets its background and
            // grip before any content is given.
            Options = new OverlayOptions();
            Content = frame;
            // As an IViewFor, the view activates its view model (its WhenActivated blocks) while it is shown.
            this.WhenActivated(d => { });
        }

        public bool CanShow() => !disposed && state.Value != OverlayState.Removed;

        public bool IsShown() => state.Value == OverlayState.Showing || state.Value == OverlayState.Shown;

        public void ChangeState(OverlayState newState)
        {
            // The pan layer only takes touches while the overlay is fully shown.
            if (newState == OverlayState.Shown)
                PanLayer?.Activate();
            else if (newState == OverlayState.Hiding)
                PanLayer?.Deactivate();
            else if (newState == OverlayState.Hidden)
                IsVisible = false;

            // The pan layer and visibility are updated before subscribers see the new state.
            state.OnNext(newState);
        }

        /// <summary>
        /// With no HideRequest set, the command completes at once without hiding anything.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CreateHideCommand() =>
            ReactiveCommand.CreateFromTask(() => HideRequest?.Invoke() ?? Task.CompletedTask);

        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;
            disposables.Dispose();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Setting ViewModel sets BindingContext back to the same object. The reference check
            // stops that second change from setting ViewModel again.
            if (BindingContext is TVm vm && !ReferenceEquals(vm, ViewModel))
                ViewModel = vm;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The pan layer is a sibling in the holder, so it follows the overlay's slide.
            if (propertyName == TranslationYProperty.PropertyName)
                PanLayer?.UpdatePanControlTranslationWithCorrection(TranslationY);
        }

        static void OnViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var overlay = (OverlayView<TVm>)bindable;
            overlay.BindingContext = newValue;
            // The subscription is added to disposables, so it ends only when the overlay is
            // disposed.
            if (newValue is BaseOverlayVm overlayVm)
                overlay.state.ToPropertyEx(overlayVm, x => x.OverlayState).DisposeWith(overlay.disposables);
        }

        void SetupLayout()
        {
            var options = Options ?? new OverlayOptions();
            var atTop = options.Position == OverlayPosition.Top;

            // The pan layer is made once, from the first Options that has a Pan. Later Options
            // neither replace nor remove it.
            if (PanLayer == null && options.Pan != null)
            {
                PanLayer = new PanLayer(options.Pan);
                PanLayer.PrepareForPanControl(this);
            }

            // Everything is cleared first, so a rebuild never stacks a second background, grip or
            // content.
            frame.Children.Clear();
            frame.RowDefinitions.Clear();
            // The frame has two Auto rows. A Bottom overlay puts the grip in row 0 and the content
            // in row 1; a Top overlay puts the content in row 0 and the grip in row 1. The
            // background spans both rows.
            frame.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            frame.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // A Top overlay hangs from the screen edge, so its frame sits at the bottom of the
            // full-height view, and its grip below the content.
            frame.VerticalOptions = atTop ? LayoutOptions.End : LayoutOptions.Start;
            // Only the edge the overlay touches gets safe-area padding: the top inset for a Top
            // overlay, the bottom inset otherwise.
            frame.Padding = options.IgnoreSafeArea
                ? new Thickness(0)
                : atTop ? new Thickness(0, LayoutEx.TopSafeArea, 0, 0) : new Thickness(0, 0, 0, LayoutEx.BottomSafeArea);

            // A missing Application, resource dictionary or OverlayCornerRadius key falls back to
            // 16. Only the two corners away from the screen edge are rounded.
            var cornerRadius = Application.Current?.Resources != null
                               && Application.Current.Resources.TryGetValue("OverlayCornerRadius", out var radius)
                ? (double)radius
                : 16;
            var background = new BoxView
            {
                CornerRadius = atTop ? new CornerRadius(0, 0, cornerRadius, cornerRadius) : new CornerRadius(cornerRadius, cornerRadius, 0, 0)
            };
            background.SetDynamicResource(BoxView.ColorProperty, "OverlayFrameColor");
            frame.Children.Add(background, 0, 0);
            Grid.SetRowSpan(background, 2);

            // HasGrip adds a visible grip. Without it, a transparent grip still keeps its space,
            // unless WithoutGripMargin is set, in which case no grip is added.
            if (options.HasGrip || !options.WithoutGripMargin)
            {
                var grip = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Center,
                    // Without a grip its room is kept empty.
                    Opacity = options.HasGrip ? 1 : 0
                };
                grip.SetDynamicResource(BoxView.ColorProperty, "OverlayGripColor");
                grip.SetDynamicResource(WidthRequestProperty, "OverlayGripWidth");
                grip.SetDynamicResource(HeightRequestProperty, "OverlayGripHeight");
                grip.SetDynamicResource(MarginProperty, "OverlayGripMargin");
                grip.SetDynamicResource(BoxView.CornerRadiusProperty, "OverlayGripCornerRadius");
                frame.Children.Add(grip, 0, atTop ? 1 : 0);
            }

            var content = OverlayContent;
            // Without content, the frame keeps only the background and the grip.
            if (content == null)
                return;

            // Only the left and right margins are replaced and the top and bottom are kept, so
            // running this again gives the same result.
            if (options.DefaultEdgeMargin)
                content.Margin = new Thickness(LayoutEx.DefaultContentHorizontalMargin, content.Margin.Top,
                    LayoutEx.DefaultContentHorizontalMargin, content.Margin.Bottom);
            frame.Children.Add(content, 0, atTop ? 0 : 1);
        }
    }
}
