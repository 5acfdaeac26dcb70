/*
 * Builds a slide-in popup whose content sits in a rounded frame anchored to the bottom of the
 * screen, or to the top when constructed with isTop, with a small grab bar on the side facing the
 * screen center. The constructor lays out a root grid around an inner content grid. It calls
 * PrepareForPanControl to create the PanControl overlay and CloseCommand, then places the overlay
 * over the grab bar. Dragging the overlay moves the frame through TranslationY: moving more than
 * 48 units away from the anchor invokes CloseCommand, which pops the popup, and releasing early
 * springs the frame back.
 */
using System;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using ReactiveMarbles.ObservableEvents;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Interfaces.Animations;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using NavigationService = SylaLia.V2.Services.NavigationService;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Base class for popups.
    /// </summary>
    public class SlidePopup<TViewModel> : CampusPopup<TViewModel>
        where TViewModel : class, IBaseVm
    {
        /// <summary>
        /// Bound OneTime, and its change callback inserts the view into the content grid, so the
        /// value is meant to be set once.
        /// </summary>
        public static readonly BindableProperty PopupContentProperty =
            BindableProperty.Create(nameof(PopupContent), typeof(View), typeof(SlidePopup<TViewModel>), default(View),
                BindingMode.OneTime, propertyChanged: OnPopupContentPropertyChanged);

        /// <summary>
        /// Content of the popup dialog.
        /// </summary>
        public View PopupContent
        {
            get => GetValue(PopupContentProperty) as View;
            set => SetValue(PopupContentProperty, value);
        }

        /// <summary>
        /// Accumulated pan offset for the current gesture, in units of half the raw TotalY; reset
        /// to 0 on any status other than Running and after a close intention fires.
        /// </summary>
        private volatile int _currentPanY;
        /// <summary>
        /// Frame TranslationY captured when a gesture starts; the pan offset is added to it, and it
        /// moves to the new position when a threshold crossing fires.
        /// </summary>
        private double _panStartedAt;
        private int _panGestureId;

        private readonly Grid _rootGrid;

        // private, frame which contains PopupContent at the end user's view.
        private readonly CorneredFrame _popupFrame;
        private readonly BaseGrid _contentGrid;
        /// <summary>
        /// Distance past _panStartedAt that triggers a close, used for both the downward (bottom
        /// popup) and upward (top popup) direction.
        /// </summary>
        private readonly double _translationBottomThreshold = 48;

        /// <summary>
        /// Selects the top-anchored layout: content first, grab bar below it, and the popup may
        /// only be dragged upward.
        /// </summary>
        protected bool IsTop;

        private double _currentTranslationY => _popupFrame.TranslationY;

        private ContentView _topSafeAreaView;

        protected SlidePopup(bool isTop = false)
        {
            IsTop = isTop;

            // Both resources must exist and hold Color values, since the casts below unbox them
            // unconditionally.
            var gray = Application.Current.Resources.TryGetValue("SecondaryTextColor", out var grayColor);
             
            var bgcolor = Application.Current.Resources.TryGetValue("BackgroundColor", out var bgrColor);
            
            var grayC = (Color) grayColor;
            var bgc = (Color) bgrColor;

            // private, main view of the page
            _rootGrid = new RootGrid() { DebugName = "BasePopup.RootGrid" };
            

            if (IsTop == false)
                _rootGrid.VerticalOptions = LayoutOptions.End;
            else
                _rootGrid.VerticalOptions = LayoutOptions.Start;

            // Bottom layout: a 36-high row above the frame, a 36-high row shared by the frame's
            // top edge and the pan overlay, then the frame's own height.
            if (IsTop == false)
            {
                _rootGrid.RowDefinitions.Add(new RowDefinition {Height = 36}); // BG 
                _rootGrid.RowDefinitions.Add(new RowDefinition {Height = 36}); // PAN CONTROL

                // containing frame.
                _rootGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

                _rootGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = LayoutEx.Width});
            }
            else
            {
                // Top layout: row 0 reserves the top safe area plus the content margin and is
                // filled with a background-colored view; rows 2 and 3 mirror the bottom layout's
                // grab rows.
                _rootGrid.RowDefinitions.Add(
                    new RowDefinition {
                        Height = LayoutEx.TopSafeArea + LayoutEx.DefaultContentTopMargin.Value
                    }); // BG 
                _topSafeAreaView = new ContentView {BackgroundColor = bgc};
                _rootGrid.Children.Add(_topSafeAreaView, 0, 0);
                // containing frame.
                _rootGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                _rootGrid.RowDefinitions.Add(new RowDefinition {Height = 36}); // PAN CONTROL
                _rootGrid.RowDefinitions.Add(new RowDefinition {Height = 36}); // BG 

                _rootGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = LayoutEx.Width});
            }

            // pancontrol view
            var sliderView = new BoxView
            {
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 2,
                WidthRequest = 32,
                Opacity = 0.1,
                Color = grayC
            };

            // private, view which houses all the content in the page usually including the user's content.
            _contentGrid = new BaseGrid();

            // The 4-high row holds the grab bar in both layouts, the 12-high row spaces it from
            // the outer edge, and the Auto row receives PopupContent.
            if (IsTop == false)
            {
                _contentGrid.RowDefinitions.Add(new RowDefinition {Height = 12});
                _contentGrid.RowDefinitions.Add(new RowDefinition {Height = 4});
                _contentGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            }
            else
            {
                _contentGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                _contentGrid.RowDefinitions.Add(new RowDefinition {Height = 4});
                _contentGrid.RowDefinitions.Add(new RowDefinition {Height = 12});
            }

            _contentGrid.Children.Add(sliderView, 0, 1);

            // private, frame which contains PopupContent at the end user's view.
            _popupFrame = new CorneredFrame
            {
                BackgroundColor = bgc, Content = _contentGrid
            };

            // Only the corners facing the screen center are rounded; the anchored edge stays
            // square.
            if (IsTop == false)
                _popupFrame.CornerRadiusEx = new CornerRadius(16, 16, 0, 0);
            else
                _popupFrame.CornerRadiusEx = new CornerRadius(0, 0, 16, 16);

            // It also creates PanControl, which must exist before the Children.Add calls below
            // place it.
            PrepareForPanControl(); // required for ViewModel.CloseCommand() to function

            // Add rootGrid to Page
            if (IsTop == false)
            {
                // Children.Add(view, left, right, top, bottom) takes exclusive right and bottom
                // bounds: the frame spans rows 1–2 and the overlay rows 0–1, so the 72-high touch
                // area covers the grab bar plus 36 units of space above the frame.
                _rootGrid.Children.Add(_popupFrame, 0, 1, 1, 3);
                _rootGrid.Children.Add(PanControl, 0, 1, 0, 2);
            }
            else
            {
                // Here the frame spans rows 1–2 and the overlay rows 2–3, placing the touch area
                // over the frame's bottom edge and the 36-high row beneath it.
                _rootGrid.Children.Add(_popupFrame, 0, 1, 1, 3);
                _rootGrid.Children.Add(PanControl, 0, 1, 2, 4);
            }

            Content = _rootGrid;
        }

        public ContentView PanControl { get; set; }

        public ReactiveCommand<PanIntention, double> CloseCommand { get; set; }

        /// <summary>
        /// Appends a bottom-margin row and a bottom-safe-area row after the content; does nothing
        /// for top popups.
        /// </summary>
        protected void PrepareAsDefaultPopup()
        {
            if (IsTop)
                return;

            _contentGrid.RowDefinitions.Add(new RowDefinition {Height = LayoutEx.DefaultContentBottomMargin});
            _contentGrid.RowDefinitions.Add(new RowDefinition {Height = LayoutEx.BottomSafeArea});
        }

        /// <summary>
        /// Reserves a row of LayoutEx.KeyboardHeight below the content, lifting the content by that
        /// amount.
        /// </summary>
        protected void PrepareAsiOSKeyboardPopup()
        {
            if (IsTop)
                return;

            _contentGrid.RowDefinitions.Add(new RowDefinition {Height = LayoutEx.KeyboardHeight});
        }

        protected void PrepareAsDroidKeyboardPopup()
        {
            if (IsTop)
                return;

            // The reserved space is derived from screen width: for a width of 400 the spacer is
            // 360 high.
            _contentGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = LayoutEx.Width - 40
            });
        }

        private static void OnPopupContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var popupView = bindable as SlidePopup<TViewModel>;
            // Throws for a null or non-View value as well as a wrong owner type, because the
            // pattern match fails on null.
            if (!(bindable is SlidePopup<TViewModel>) || !(newvalue is View view))
                throw new ArgumentException("CampusPopup BackdropContent misconfiguration");
            popupView.SetPopupContent(view);
        }

        private void SetPopupContent(View view)
        {
            // Adds the view to the Auto row of the content grid: row 2 for bottom popups, row 0
            // for top popups.
            if (!IsTop)
                _contentGrid.Children.Add(view, 0, 2);
            else
                _contentGrid.Children.Add(view, 0, 0);

            // A view with a real background color recolors the frame and its border, and in top
            // mode the safe-area filler, so the frame matches the content.
            if (view.BackgroundColor != default(Color) && view.BackgroundColor != Color.Transparent)
            {
                _popupFrame.BackgroundColor = view.BackgroundColor;
                _popupFrame.BorderColor = view.BackgroundColor;
                if (!_topSafeAreaView.IsDefault())
                    _topSafeAreaView.BackgroundColor = view.BackgroundColor;
            }
            
        }

        private void PrepareForPanControl()
        {
            PanControl = new ContentView();

            // prepared so user can just use the command to close the popup.
            const string animationToken = "CloseCommandAnimation";
            // Cancels any running animation under the shared token, pops this popup and completes
            // without emitting a value. It runs on the task pool and delivers on the main thread;
            // while it executes, the command reports it cannot execute, so InvokeCommand drops
            // further intentions.
            CloseCommand = ReactiveCommand
                .CreateFromObservable<PanIntention, double>(direction =>
                    Observable
                        .Create<double>(async o =>
                        {
                            if (this.AnimationIsRunning(animationToken))
                                this.AbortAnimation(animationToken);

                            await NavigationService.Navigate(Services.NavigationRequest.Pop(this));

                            o.OnCompleted();
                        })
                        .SubscribeOn(RxApp.TaskpoolScheduler),
                    outputScheduler: RxApp.MainThreadScheduler);
            
            var panGestureRecognizer = new PanGestureRecognizer { TouchPoints = 1 };
            PanControl.GestureRecognizers.Add(panGestureRecognizer);

            // Scan pairs each TotalY with the previous one, and a Completed or Canceled event
            // pairs it with itself, giving no movement. Select adds half of each step to
            // _currentPanY, and the result moves the frame and may produce a close intention.
            panGestureRecognizer
                .Events().PanUpdated
                .Do(a =>
                {
                    // Every non-Running event restarts the accumulation; Started also snapshots
                    // the frame's current translation as the drag origin.
                    if (a.StatusType != GestureStatus.Running)
                        _currentPanY = 0;

                    if (a.StatusType == GestureStatus.Started)
                    {
                        _panStartedAt = _currentTranslationY;
                        _panGestureId = a.GestureId;
                    }
                })
                .Scan(Tuple.Create(0, 0), (delta, current) =>
                    current.StatusType != GestureStatus.Completed &&
                    current.StatusType != GestureStatus.Canceled
                        ? Tuple.Create((int) current.TotalY, delta.Item1)
                        : Tuple.Create((int) current.TotalY, (int) current.TotalY))
                .Select(d =>
                {
                    // Integer halving per step: TotalY 0, 20, 50 while Running gives steps 10 and
                    // 15, so _currentPanY becomes 10 then 25 and the frame follows at half the
                    // finger's travel; an odd step like 5 contributes 2.
                    var next = _currentPanY + (d.Item1 - d.Item2) / 2;
                    _currentPanY = next;
                    return next;
                })
                .Where(p => p != 0)
                .Select(p =>
                {
                    // Drags are ignored while the close animation runs.
                    if (this.AnimationIsRunning(animationToken))
                        return PanIntention.None;

                    var desired = _panStartedAt + p;

                    // Clamped so a bottom popup cannot be dragged above its resting position, nor
                    // a top popup below it.
                    if (IsTop == false)
                    {
                        if (desired < 0)
                            desired = 0;
                    }
                    else if (desired > 0)
                        desired = 0;

                    _popupFrame.TranslationY = desired;

                    // Closes once the frame is more than 48 past the drag origin, e.g. origin 0
                    // and desired 49 gives Down. The origin moves to the new position and the
                    // accumulator resets, so the next small step stays under the threshold.
                    if (IsTop == false && desired - _panStartedAt > _translationBottomThreshold)
                    {
                        _panStartedAt = desired;
                        _currentPanY = 0;
                        return PanIntention.Down;
                    }

                    if (IsTop == true && _panStartedAt - desired > _translationBottomThreshold)
                    {
                        _panStartedAt = desired;
                        _currentPanY = 0;
                        return PanIntention.Up;
                    }

                    return PanIntention.None;
                })
                .Where(d => d != PanIntention.None)
                .InvokeCommand(this, x => x.CloseCommand);

            // A second subscription handles release: after 50 ms with no further end event it
            // resets the drag origin and, unless a close animation runs, springs the frame back to
            // 0 over 300 ms.
            panGestureRecognizer
                .Events()
                .PanUpdated
                .Where(a => a.StatusType == GestureStatus.Completed || a.StatusType == GestureStatus.Canceled)
                .Throttle(TimeSpan.FromMilliseconds(50))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async a =>
                {
                    _panStartedAt = 0;
                    _panGestureId = -1;

                    if (this.AnimationIsRunning(animationToken)) return;

                    await _popupFrame.TranslateTo(0, 0, 300, Easing.SpringOut);
                });
    
        }
    }
}
