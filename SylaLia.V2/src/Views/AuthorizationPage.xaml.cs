/*
 * Runs the two-stage sign-in page: first a phone number, then a verification code. The page's
 * layout comes from XAML, and BuildLayoutInCode mirrors that layout in code. The constructor sizes
 * the safe-area rows and fixes the entry card's resting offset. It then follows keyboard-height
 * and safe-area streams from displayHelper, sliding the card up and the bottom link panel down.
 * SetSafeArea writes defaultTranslationY and OnKeyboardSizeChanged reads it, so the constructor
 * calls SetSafeArea before subscribing to keyboard sizes. On each activation the page subscribes
 * to the view model so the code field takes focus when a code request starts or the stage pair
 * matches Phone then Code.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamanimation;
using TouchEffect;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Common.PlatformSpecific.iOS;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorizationPage : BasePage<AuthorizationVm>
    {
        /// <summary>
        /// Bound through x:Static in the XAML, read once at load.
        /// </summary>
        public static double EntryFrameHeight = 116;
        /// <summary>
        /// Height of the bottom link panel. It serves as that panel's row height and enters both
        /// the resting-offset and the keyboard-offset arithmetic, so changing it moves the card as
        /// well as the panel.
        /// </summary>
        public static double BottomGridHeight = 64;

        /// <summary>
        /// Card translation with no keyboard open. SetSafeArea writes it and OnKeyboardSizeChanged
        /// returns to it when the keyboard height drops to zero.
        /// </summary>
        private double defaultTranslationY;

        public AuthorizationPage()
        {
            // Must run first, because TopSafeArea, BottomSafeArea and EntryFrame are only assigned
            // by it and SetSafeArea writes to all three.
            InitializeComponent();

            // Applies the current insets synchronously, so the rows and card offset are set before
            // any keyboard or safe-area value arrives.
            SetSafeArea(displayHelper.GetSafeArea());

            // Keyboard heights arrive possibly negative, so take the magnitude. A nonzero height
            // passes through at once, but a zero is held for 250 ms and dropped if a new height
            // follows, so a keyboard switching layouts does not bounce the card down and up.
            displayHelper.KeyboardSize
                .Select(Math.Abs)
                .Throttle(size => size > 0 ? Observable.Return(size) : Observable.Return(size).Delay(TimeSpan.FromMilliseconds(250)))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnKeyboardSizeChanged);
            
            // Later inset changes rerun SetSafeArea on the main thread. If the SafeArea stream is
            // null, nothing is subscribed and the insets read above stay in force.
            displayHelper.SafeArea?
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(SetSafeArea);


            // Turns off the iOS swipe-back gesture for this page.
            SetValue(PageSpecific.BackSwipeEnableProperty, false);

            // The subscriptions made inside are disposed when the page deactivates and made again
            // on the next activation, so they never pile up across visits.
            this.WhenActivated(d =>
            {
                // Logs each activation to the debug output.
                Debug.WriteLine($"[INFO][AUTHORIZATIONPAGE] - WhenActivated Received");
                // Set again on every activation, so the dark status bar returns after another page
                // has changed it.
                SetStatusBarTone(StatusBarTone.Dark);

                // IsExecuting reports false as well; filtering to true refocuses the code field
                // once per request start, marshalled to the main thread.
                ViewModel?.RequestCodeCommand.IsExecuting.Where(b => b).Subscribe(_ => Device.BeginInvokeOnMainThread(() => { CodeFrame?.CodeEntryFocus(); })).DisposeWith(d);

                // Matches a Phone-then-Code pair in AuthorizationStage, which the description
                // gives as stepping back to the phone stage. Fires only on that transition, not on
                // the first value.
                ViewModel?.WhenAnyValue(p => p.AuthStage).WhereLastTwo(t => t.Item1 == AuthorizationStage.Phone && t.Item2 == AuthorizationStage.Code).Subscribe(_ => Device.BeginInvokeOnMainThread(
                    () => { CodeFrame?.CodeEntryFocus(); })).DisposeWith(d);
            });
        }

        /// <summary>
        /// Resizes the top and bottom safe-area rows to the insets and resets the card to its
        /// resting offset. It runs at construction and on each SafeArea emission.
        /// </summary>
        private void SetSafeArea(Thickness insets)
        {
            // These rows pad the content away from the notch and the home indicator.
            TopSafeArea.Height = insets.Top;
            BottomSafeArea.Height = insets.Bottom;

            // Card's resting offset: full safe height minus card and bottom panel heights; kept
            // for when the keyboard closes.
            EntryFrame.TranslationY = defaultTranslationY = LayoutEx.HeightTopAndBottomSafe - EntryFrameHeight - BottomGridHeight;
        }

        /// <summary>
        /// Receives only changed, non-negative heights on the main thread, so 300 followed by 300
        /// animates once. Worked example with a resting offset of 520 and a 300-high keyboard:
        /// frameTransY = 520 + 64 - 300 = 284, so the card rises 236.
        /// </summary>
        private async void OnKeyboardSizeChanged(double size)
        {
            // With the keyboard open the card rises by keyboard height, less the panel height it
            // no longer sits above.
            var frameTransY = size == 0 ? defaultTranslationY : defaultTranslationY + BottomGridHeight - size;
            // When the keyboard is open the panel moves down by its own height plus the bottom
            // inset, e.g. 64 + 34 = 98, which takes it below the screen edge. A height of 0 brings
            // it back to 0.
            var bottomTransY = size == 0 ? 0 : BottomGridHeight + LayoutEx.BottomSafeArea;

            // Not awaited so both animations run together.
            EntryFrame.TranslateTo(0, frameTransY, 100);
            await BottomGrid.TranslateTo(0, bottomTransY, 100);
        }

        /// <summary>
        /// Tap handler for the whole phone input grid, so a tap on the frame focuses the number
        /// entry even outside the text itself.
        /// </summary>
        private void OnPhoneFrameTapped(object sender, EventArgs e)
        {
            PhoneEntry?.Focus();
        }

        /// <summary>
        /// Tap handler for the code stage's background area; it hands focus to the code control's
        /// entry.
        /// </summary>
        private void OnCodeFrameTapped(object sender, EventArgs e)
        {
            CodeFrame?.CodeEntryFocus();
        }
    

        /// <summary>
        /// Height is the laid-out size, so this is only meaningful after layout. It is the bottom
        /// row's height minus the bottom safe-area row, e.g. 54 - 34 = 20.
        /// </summary>
        public double BottomAreaHeight => this.BottomGrid.Height - this.BottomSafeArea.Height.Value;

        /// <summary>
        /// The code-built twin of AuthorizationPage.xaml, kept for reference; the page loads the XAML.
        /// Colors and styles come from Application.Current, so application resources must be loaded
        /// before it runs.
        void BuildLayoutInCode()
        {
            // Style for the resend link: one truncated 12-point line, pushed 4 down so it lines up
            // with the countdown it replaces.
            var resendLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 4, 0, 0) },
                    new Setter { Property = Label.MaxLinesProperty, Value = 1 },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation },
                }
            };
            // Label style that bottomButtonsStyle passes on to each link's inner label.
            var bottomButtonLabelsStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.MaxLinesProperty, Value = 1 },
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation },
                }
            };
            // Transparent, centred touchable links whose text colour follows the
            // AdditionalButtonTextColor dynamic resource, so the colour tracks theme changes.
            var bottomButtonsStyle = new Style(typeof(TouchableLabel))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = TouchableLabel.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AdditionalButtonTextColor") },
                    new Setter { Property = TouchableLabel.LabelStyleProperty, Value = bottomButtonLabelsStyle },
                    new Setter { Property = TouchableLabel.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = TouchableLabel.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                }
            };
            // Replaces the page's resource dictionary as a whole and registers the three styles
            // under their keys.
            Resources = new ResourceDictionary
            {
                { "ResendLabel", resendLabelStyle },
                { "BottomButtonLabels", bottomButtonLabelsStyle },
                { "BottomButtons", bottomButtonsStyle },
            };

            // The same back-swipe lock the constructor sets, repeated so the code-built page
            // behaves alike.
            SetValue(PageSpecific.BackSwipeEnableProperty, false);
            // Diagonal gradient from the top-left corner to the bottom-right.
            Background = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 1),
                GradientStops =
                {
                    new GradientStop { Color = Color.FromHex("#FFBBB6"), Offset = 0f },
                    new GradientStop { Color = Color.FromHex("#00A1BA"), Offset = 1f },
                }
            };

            // The insets from LayoutEx are only starting values; SetSafeArea overwrites both row
            // heights later.
            TopSafeArea = new RowDefinition { Height = LayoutEx.TopSafeArea };
            BottomSafeArea = new RowDefinition { Height = LayoutEx.BottomSafeArea };
            // Rows from top to bottom: top inset, 50 header, star-sized middle, 150,
            // BottomGridHeight (64), bottom inset. The card and the link panel both rely on this
            // order.
            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    TopSafeArea,
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 150 },
                    new RowDefinition { Height = BottomGridHeight },
                    BottomSafeArea,
                }
            };

            // header
            var header = new BaseGrid
            {
                ColumnDefinitions = Columns("42,20,*"),
                Margin = new Thickness(20, 8, 20, 0),
            };
            // The header occupies row 1, just below the top inset.
            Grid.SetRow(header, 1);
            // A single tap anywhere on the header runs ShareLogCommand from the binding context.
            var shareLogTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            shareLogTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShareLogCommand"));
            header.GestureRecognizers.Add(shareLogTap);

            // Logo sits in the 42-wide column, and the title two columns over, after a 20-wide
            // gap.
            var logo = new CampusImage { Color = FindResource<Color>("PrimaryTextColorInverted") };
            Grid.SetColumn(logo, 0);
            logo.SetValue(CampusImage.IconProperty, CampusIcon.Logo);
            header.Children.Add(logo);

            var title = new Label
            {
                Text = Localize.Campus,
                FontSize = 24,
                FontFamily = "Bold",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = FindResource<Color>("PrimaryTextColorInverted"),
            };
            Grid.SetColumn(title, 2);
            header.Children.Add(title);
            rootGrid.Children.Add(header);

            // Takes the star-sized row, so it absorbs whatever height the fixed rows leave.
            var classView = new RollyPollyClassView { Margin = new Thickness(0) };
            Grid.SetRow(classView, 2);
            rootGrid.Children.Add(classView);

            // entry frame
            EntryFrame = new CorneredFrame { BackgroundColor = FindResource<Color>("BackgroundColor") };
            // Spans rows 0 to 4 and is added after the header and middle view, so it is drawn over
            // them. Its visible position comes only from TranslationY.
            Grid.SetRow(EntryFrame, 0);
            Grid.SetRowSpan(EntryFrame, 5);
            // Rounds the top corners only; the bottom edge meets the link panel.
            EntryFrame.SetValue(CorneredFrame.CornerRadiusExProperty, new CornerRadius(16, 16, 0, 0));

            // The first row is EntryFrameHeight (116). Both stages sit in that row on top of each
            // other, and opacity and input triggers decide which one is live.
            var entryGrid = new Grid
            {
                Margin = new Thickness(24, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = EntryFrameHeight },
                    new RowDefinition { Height = GridLength.Star },
                }
            };

            // phone number stage
            var phoneStage = new BaseGrid
            {
                RowDefinitions = Rows("24,24,8,56"),
                ColumnDefinitions = Columns("*,8,44"),
                InputTransparent = true,
                CascadeInputTransparent = false,
            };
            // The grid itself ignores touches, but because CascadeInputTransparent is false its
            // children, the entry and button, still receive them.
            Grid.SetRow(phoneStage, 0);
            // Cross-fade with the code stage: on entering Code this stage fades out at once and
            // stops taking input; on leaving Code it fades back in after a 150 ms delay, once the
            // code stage has faded out.
            phoneStage.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("AuthStage", BindingMode.OneWay),
                Value = AuthorizationStage.Code,
                EnterActions = { OpacityAnimation(0, 0) },
                ExitActions = { OpacityAnimation(1, 150) },
                Setters = { new Setter { Property = VisualElement.InputTransparentProperty, Value = true } },
            });

            var enterNumberLabel = new Label
            {
                Style = FindResource<Style>("CaptionLabelStyle"),
                Text = Localize.EnterYourNumber,
            };
            Grid.SetRow(enterNumberLabel, 1);
            phoneStage.Children.Add(enterNumberLabel);

            // Row 3 is the 56-high input row; rows of 24, 24, 8 and 56 total 112, which fits
            // within the 116 card row.
            var phoneFrame = new Frame
            {
                Margin = new Thickness(0, 4),
                BorderColor = FindResource<Color>("DefaultBorderColor"),
                CornerRadius = 4,
            };
            Grid.SetRow(phoneFrame, 3);

            // Columns: 56 for the country selector, 1 for the separator, the rest for the number.
            var phoneGrid = new BaseGrid
            {
                ColumnDefinitions = Columns("56,1,*"),
                RowDefinitions = Rows("*"),
                InputTransparent = false,
                CascadeInputTransparent = true,
            };
            // Together with OnPhoneFrameTapped, this makes the whole input grid focus the phone
            // entry.
            var phoneFrameTap = new TapGestureRecognizer();
            phoneFrameTap.Tapped += OnPhoneFrameTapped;
            phoneGrid.GestureRecognizers.Add(phoneFrameTap);

            PhoneEntry = new PhoneEntry
            {
                Margin = new Thickness(4, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = FindResource<Color>("SecondaryTextColor"),
            };
            Grid.SetColumn(PhoneEntry, 2);
            PhoneEntry.SetValue(PhoneEntry.PlaceholderProperty, Localize.PhoneNumber);
            // Binds the entry's number, its validity, the number utility and the return key to the
            // view model. Pressing return runs RequestCodeCommand, the same command as the arrow
            // button.
            PhoneEntry.SetBinding(PhoneEntry.PhoneNumberProperty, new Binding("PhoneNumber"));
            PhoneEntry.SetBinding(PhoneEntry.PhoneNumberSetterProperty, new Binding("PhoneNumberSetter"));
            PhoneEntry.SetBinding(PhoneEntry.PhoneNumberIsValidProperty, new Binding("PhoneNumberIsValid"));
            PhoneEntry.SetBinding(PhoneEntry.PhoneNumberUtilProperty, new Binding("NumberUtil"));
            PhoneEntry.SetBinding(PhoneEntry.ReturnCommandProperty, new Binding("RequestCodeCommand"));

            // country code selector
            var codeSelector = new Grid
            {
                ColumnDefinitions = Columns("12,*,8,10,8"),
                RowDefinitions = Rows("*,22,*"),
            };
            Grid.SetColumn(codeSelector, 0);
            // Dims to 0.75 when pressed and returns to 1, each in 100 ms; a tap runs
            // ShowCodeSelectionPage.
            codeSelector.SetValue(TouchEff.PressedOpacityProperty, 0.75);
            codeSelector.SetValue(TouchEff.PressedAnimationDurationProperty, 100);
            codeSelector.SetValue(TouchEff.RegularOpacityProperty, 1d);
            codeSelector.SetValue(TouchEff.RegularAnimationDurationProperty, 100);
            codeSelector.SetBinding(TouchEff.CommandProperty, new Binding("ShowCodeSelectionPage", BindingMode.OneWay));

            var flagLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 16,
            };
            Grid.SetRow(flagLabel, 1);
            Grid.SetColumn(flagLabel, 1);
            // Shows the flag that PhoneEntry detects from the typed number, reading straight from
            // the entry and not from the view model.
            flagLabel.SetBinding(Label.TextProperty, new Binding("FlagDetected", source: PhoneEntry));
            codeSelector.Children.Add(flagLabel);

            var defaultFlag = new Image { Source = "default_flag" };
            Grid.SetRow(defaultFlag, 1);
            Grid.SetColumn(defaultFlag, 1);
            // Shares the cell with the flag label; IsDefaultConverter shows this placeholder image
            // while FlagDetected holds its default value.
            defaultFlag.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("FlagDetected", converter: FindResource<IValueConverter>("IsDefaultConverter"), source: PhoneEntry));
            codeSelector.Children.Add(defaultFlag);

            var chevron = new CampusImage { Color = FindResource<Color>("PrimaryTextColor") };
            Grid.SetRow(chevron, 1);
            Grid.SetColumn(chevron, 3);
            chevron.SetValue(CampusImage.IconProperty, CampusIcon.ChevronDown);
            codeSelector.Children.Add(chevron);
            phoneGrid.Children.Add(codeSelector);

            var separator = new BoxView { BackgroundColor = FindResource<Color>("DefaultBorderColor") };
            Grid.SetColumn(separator, 1);
            phoneGrid.Children.Add(separator);

            phoneGrid.Children.Add(PhoneEntry);
            phoneFrame.Content = phoneGrid;
            phoneStage.Children.Add(phoneFrame);

            // request code button
            var requestCodeHost = new ContentView
            {
                InputTransparent = false,
                Margin = new Thickness(0, 6),
            };
            Grid.SetRow(requestCodeHost, 3);
            Grid.SetColumn(requestCodeHost, 2);
            // Paired with the busy indicator in the same cell: while IsBusy is true the button
            // fades out at once and the spinner fades in after 150 ms, and the reverse happens
            // when IsBusy turns false.
            requestCodeHost.Triggers.Add(new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("IsBusy", BindingMode.OneWay),
                Value = true,
                EnterActions = { OpacityAnimation(0, 0) },
                ExitActions = { OpacityAnimation(1, 150) },
            });

            var requestCodeIcon = new IconCampusSource { Size = 20 };
            requestCodeIcon.SetValue(IconCampusSource.IconProperty, CampusIcon.ArrowRight);
            requestCodeIcon.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");

            var requestCodeButton = new Button
            {
                CornerRadius = 8,
                Opacity = 1,
                BackgroundColor = FindResource<Color>("ButtonColor"),
            };
            requestCodeButton.SetBinding(Button.CommandProperty, new Binding("RequestCodeCommand"));
            requestCodeButton.ImageSource = requestCodeIcon;
            requestCodeHost.Content = requestCodeButton;
            phoneStage.Children.Add(requestCodeHost);

            // Starts invisible and input-transparent, so taps in the cell reach the button
            // underneath whenever the spinner is not shown.
            var busyIndicator = new ActivityIndicator
            {
                Margin = new Thickness(10, 16),
                IsRunning = true,
                Opacity = 0,
                InputTransparent = true,
            };
            Grid.SetRow(busyIndicator, 3);
            Grid.SetColumn(busyIndicator, 2);
            busyIndicator.Triggers.Add(new DataTrigger(typeof(ActivityIndicator))
            {
                Binding = new Binding("IsBusy", BindingMode.OneWay),
                Value = true,
                EnterActions = { OpacityAnimation(1, 150) },
                ExitActions = { OpacityAnimation(0, 0) },
            });
            phoneStage.Children.Add(busyIndicator);
            entryGrid.Children.Add(phoneStage);

            // verification code stage
            var codeStage = new BaseGrid
            {
                RowDefinitions = Rows("24,24,12,56"),
                ColumnDefinitions = Columns("*, Auto"),
                Opacity = 0,
                InputTransparent = true,
                CascadeInputTransparent = true,
            };
            Grid.SetRow(codeStage, 0);
            codeStage.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("AuthStage", BindingMode.OneWay),
                Value = AuthorizationStage.Code,
                EnterActions = { OpacityAnimation(1, 150) },
                ExitActions = { OpacityAnimation(0, 0) },
                Setters = { new Setter { Property = VisualElement.InputTransparentProperty, Value = false } },
            });

            // Added first, so it lies beneath the label, countdown and code control. Taps on the
            // empty parts of the stage land here and focus the code entry.
            var codeTapArea = new BoxView();
            Grid.SetColumnSpan(codeTapArea, 2);
            Grid.SetRowSpan(codeTapArea, 5);
            var codeFrameTap = new TapGestureRecognizer();
            codeFrameTap.Tapped += OnCodeFrameTapped;
            codeTapArea.GestureRecognizers.Add(codeFrameTap);
            codeStage.Children.Add(codeTapArea);

            var enterCodeLabel = new Label
            {
                InputTransparent = true,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Localize.EnterVerificationCode,
                Style = FindResource<Style>("CaptionLabelStyle"),
            };
            Grid.SetRow(enterCodeLabel, 1);
            codeStage.Children.Add(enterCodeLabel);

            // Shows the seconds left before a new code can be requested, e.g. "42" followed by a
            // space and the short unit.
            var countdownLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 4, 0, 0),
            };
            Grid.SetRow(countdownLabel, 1);
            Grid.SetColumn(countdownLabel, 1);
            countdownLabel.SetDynamicResource(Label.TextColorProperty, "AdditionalButtonTextColor");
            countdownLabel.FontSize = 12;
            var secondsSpan = new Span();
            secondsSpan.SetBinding(Span.TextProperty, new Binding("RemainSecondsToVerify", BindingMode.OneWay, stringFormat: "{0}"));
            countdownLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    secondsSpan,
                    new Span { Text = " " },
                    new Span { Text = Localize.SecondsShort },
                }
            };
            // Hides the countdown when it reaches 0. The resend link's matching trigger shows it
            // in the same cell at that moment.
            countdownLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("RemainSecondsToVerify", BindingMode.OneWay),
                Value = 0,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } },
            });
            codeStage.Children.Add(countdownLabel);

            // Hidden by default, so only the countdown shows while seconds remain.
            var resendCodeLabel = new TouchableLabel
            {
                LabelStyle = resendLabelStyle,
                TextColor = FindResource<Color>("BasicDarkPrimary"),
                IsVisible = false,
            };
            Grid.SetRow(resendCodeLabel, 1);
            Grid.SetColumn(resendCodeLabel, 1);
            resendCodeLabel.SetValue(TouchableLabel.VerticalTextAlignmentProperty, TextAlignment.Start);
            resendCodeLabel.SetValue(TouchableLabel.HorizontalTextAlignmentProperty, TextAlignment.End);
            resendCodeLabel.SetValue(TouchableLabel.TextProperty, Localize.ResendCode);
            // Reads ResetCommand once, when the binding context is first applied, and passes it
            // "0" as the parameter.
            resendCodeLabel.SetBinding(TouchEff.CommandProperty, new Binding("ResetCommand", BindingMode.OneTime));
            resendCodeLabel.SetValue(TouchEff.CommandParameterProperty, "0");
            resendCodeLabel.Triggers.Add(new DataTrigger(typeof(TouchableLabel))
            {
                Binding = new Binding("RemainSecondsToVerify", BindingMode.OneWay),
                Value = 0,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } },
            });
            codeStage.Children.Add(resendCodeLabel);

            // The expected code length comes one-way from RequestedCodeLength, and the displayed
            // code one-way from UserCode.
            CodeFrame = new HybridCodeFrame();
            Grid.SetRow(CodeFrame, 3);
            Grid.SetColumnSpan(CodeFrame, 2);
            CodeFrame.SetBinding(HybridCodeFrame.FixedLenghtProperty, new Binding("RequestedCodeLength", BindingMode.OneWay));
            CodeFrame.SetBinding(HybridCodeFrame.CodeProperty, new Binding("UserCode", BindingMode.OneWay));
            codeStage.Children.Add(CodeFrame);
            entryGrid.Children.Add(codeStage);

            EntryFrame.Content = entryGrid;
            rootGrid.Children.Add(EntryFrame);

            // legal links
            BottomGrid = new BaseGrid
            {
                RowDefinitions = Rows("*,24"),
                ColumnDefinitions = Columns("32,*,8,*,32"),
            };
            Grid.SetRow(BottomGrid, 4);

            var termsLabel = new TouchableLabel { Margin = new Thickness(0) };
            Grid.SetRow(termsLabel, 0);
            Grid.SetColumn(termsLabel, 1);
            termsLabel.SetValue(TouchableLabel.TextProperty, Localize.TermsOfUse);
            termsLabel.Style = bottomButtonsStyle;
            termsLabel.SetValue(TouchableLabel.HorizontalTextAlignmentProperty, TextAlignment.Start);
            termsLabel.SetBinding(TouchEff.CommandProperty, new Binding("NavigateToLegalCommand", BindingMode.OneWay));
            // The command parameter tells NavigateToLegalCommand which document to open: "terms"
            // here, "pp" for the privacy link.
            termsLabel.SetValue(TouchEff.CommandParameterProperty, "terms");
            // The TouchEff attached properties set above take effect once the effect is added to
            // the label.
            termsLabel.Effects.Add(new TouchEff());
            BottomGrid.Children.Add(termsLabel);

            var privacyLabel = new TouchableLabel { Margin = new Thickness(0) };
            Grid.SetRow(privacyLabel, 0);
            Grid.SetColumn(privacyLabel, 3);
            privacyLabel.SetValue(TouchableLabel.TextProperty, Localize.PrivacyPolicy);
            privacyLabel.Style = bottomButtonsStyle;
            privacyLabel.SetValue(TouchableLabel.HorizontalTextAlignmentProperty, TextAlignment.End);
            privacyLabel.SetBinding(TouchEff.CommandProperty, new Binding("NavigateToLegalCommand", BindingMode.OneWay));
            privacyLabel.SetValue(TouchEff.CommandParameterProperty, "pp");
            privacyLabel.Effects.Add(new TouchEff());
            BottomGrid.Children.Add(privacyLabel);

            rootGrid.Children.Add(BottomGrid);
            // The finished tree becomes the page content in one step, at the end of the build.
            Content = rootGrid;
        }

        static T FindResource<T>(string key)
        {
            var application = Application.Current;
            // A missing application or key yields default(T). A resource of another type throws
            // InvalidCastException.
            return application != null && application.Resources.TryGetValue(key, out var value) ? (T)value : default(T);
        }

        /// <summary>
        /// Uses the XAML grid syntax, so "24,*,Auto" gives fixed, star and auto rows.
        /// </summary>
        static RowDefinitionCollection Rows(string definitions)
            => (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);

        /// <summary>
        /// Parses the same XAML grid syntax as Rows, for columns: "42,20,*" gives two fixed widths
        /// and a star.
        /// </summary>
        static ColumnDefinitionCollection Columns(string definitions)
            => (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);

        /// <summary>
        /// Starts after a delay in ms and then runs for 150 ms. A delay of 0 begins the fade
        /// immediately.
        /// </summary>
        static AnimateDouble OpacityAnimation(double opacity, int delay)
            => new AnimateDouble
            {
                TargetProperty = VisualElement.OpacityProperty,
                To = opacity,
                Delay = delay,
                Duration = 150,
            };
    }
}
