#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace SylaLia.V2.Views.Controls {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TouchableIconControl : global::Xamarin.Forms.ContentView {
        private global::Xamarin.Forms.Size size;
        private int _innerPadding;
        private global::Xamarin.Forms.Thickness _iconPosition;

        public static readonly global::Xamarin.Forms.BindableProperty ItemCommandProperty = global::Xamarin.Forms.BindableProperty.Create("ItemCommand", typeof(global::System.Windows.Input.ICommand), typeof(TouchableIconControl), default(global::System.Windows.Input.ICommand), global::Xamarin.Forms.BindingMode.OneTime, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate), default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::System.Windows.Input.ICommand ItemCommand {
            get {
                return (global::System.Windows.Input.ICommand)GetValue(ItemCommandProperty);
            }
            set {
                SetValue(ItemCommandProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty ItemCommandParameterProperty = global::Xamarin.Forms.BindableProperty.Create("ItemCommandParameter", typeof(object), typeof(TouchableIconControl), default(object), global::Xamarin.Forms.BindingMode.OneTime, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangedDelegate), default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public object ItemCommandParameter {
            get {
                return GetValue(ItemCommandParameterProperty);
            }
            set {
                SetValue(ItemCommandParameterProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty IconGlyphProperty = global::Xamarin.Forms.BindableProperty.Create("IconGlyph", typeof(global::SylaLia.Plugin.IconFont.CampusIcon), typeof(TouchableIconControl), (global::SylaLia.Plugin.IconFont.CampusIcon)0, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnIconGlyphPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::SylaLia.Plugin.IconFont.CampusIcon IconGlyph {
            get {
                return (global::SylaLia.Plugin.IconFont.CampusIcon)GetValue(IconGlyphProperty);
            }
            set {
                SetValue(IconGlyphProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty ColorProperty = global::Xamarin.Forms.BindableProperty.Create("Color", typeof(global::Xamarin.Forms.Color), typeof(TouchableIconControl), global::Xamarin.Forms.Color.Default, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnColorPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::Xamarin.Forms.Color Color {
            get {
                return (global::Xamarin.Forms.Color)GetValue(ColorProperty);
            }
            set {
                SetValue(ColorProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty TintColorProperty = global::Xamarin.Forms.BindableProperty.Create("TintColor", typeof(global::Xamarin.Forms.Color), typeof(TouchableIconControl), global::Xamarin.Forms.Color.Default, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnTintColorPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::Xamarin.Forms.Color TintColor {
            get {
                return (global::Xamarin.Forms.Color)GetValue(TintColorProperty);
            }
            set {
                SetValue(TintColorProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty SizeProperty = global::Xamarin.Forms.BindableProperty.Create("Size", typeof(int), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnSizePropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public int Size {
            get {
                return (int)GetValue(SizeProperty);
            }
            set {
                SetValue(SizeProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty OuterPaddingProperty = global::Xamarin.Forms.BindableProperty.Create("OuterPadding", typeof(int), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnOuterPaddingPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public int OuterPadding {
            get {
                return (int)GetValue(OuterPaddingProperty);
            }
            set {
                SetValue(OuterPaddingProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty InnerPaddingProperty = global::Xamarin.Forms.BindableProperty.Create("InnerPadding", typeof(int), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnInnerPaddingPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public int InnerPadding {
            get {
                return (int)GetValue(InnerPaddingProperty);
            }
            set {
                SetValue(InnerPaddingProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty IconPositionProperty = global::Xamarin.Forms.BindableProperty.Create("IconPosition", typeof(global::Xamarin.Forms.Thickness), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnIconPositionPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::Xamarin.Forms.Thickness IconPosition {
            get {
                return (global::Xamarin.Forms.Thickness)GetValue(IconPositionProperty);
            }
            set {
                SetValue(IconPositionProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty BorderThicknessProperty = global::Xamarin.Forms.BindableProperty.Create("BorderThickness", typeof(int), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnBorderThicknessPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public int BorderThickness {
            get {
                return (int)GetValue(BorderThicknessProperty);
            }
            set {
                SetValue(BorderThicknessProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty BorderColorProperty = global::Xamarin.Forms.BindableProperty.Create("BorderColor", typeof(global::Xamarin.Forms.Color), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnBorderColorPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::Xamarin.Forms.Color BorderColor {
            get {
                return (global::Xamarin.Forms.Color)GetValue(BorderColorProperty);
            }
            set {
                SetValue(BorderColorProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty IsCircleProperty = global::Xamarin.Forms.BindableProperty.Create("IsCircle", typeof(bool), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnIsCirclePropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public bool IsCircle {
            get {
                return (bool)GetValue(IsCircleProperty);
            }
            set {
                SetValue(IsCircleProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty BadgeContentProperty = global::Xamarin.Forms.BindableProperty.Create("BadgeContent", typeof(global::Xamarin.Forms.View), typeof(TouchableIconControl), default(global::Xamarin.Forms.View), global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnBadgeContentPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public global::Xamarin.Forms.View BadgeContent {
            get {
                return (global::Xamarin.Forms.View)GetValue(BadgeContentProperty);
            }
            set {
                SetValue(BadgeContentProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty ShowBadgeProperty = global::Xamarin.Forms.BindableProperty.Create("ShowBadge", typeof(bool), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneWay, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnShowBadgePropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public bool ShowBadge {
            get {
                return (bool)GetValue(ShowBadgeProperty);
            }
            set {
                SetValue(ShowBadgeProperty, value);
            }
        }

        public static readonly global::Xamarin.Forms.BindableProperty IsAdaptiveFlowDirectionProperty = global::Xamarin.Forms.BindableProperty.Create("IsAdaptiveFlowDirection", typeof(bool), typeof(TouchableIconControl), null, global::Xamarin.Forms.BindingMode.OneTime, default(global::Xamarin.Forms.BindableProperty.ValidateValueDelegate), propertyChanged: OnIsAdaptiveFlowDirectionPropertyChanged, default(global::Xamarin.Forms.BindableProperty.BindingPropertyChangingDelegate), default(global::Xamarin.Forms.BindableProperty.CoerceValueDelegate), default(global::Xamarin.Forms.BindableProperty.CreateDefaultValueDelegate));

        public bool IsAdaptiveFlowDirection {
            get {
                return (bool)GetValue(IsAdaptiveFlowDirectionProperty);
            }
            set {
                SetValue(IsAdaptiveFlowDirectionProperty, value);
            }
        }

        public event global::System.EventHandler Completed;

        public TouchableIconControl() {
            InitializeComponent();
        }

        protected override void LayoutChildren(double x, double y, double width, double height) {
            if (width > height) {
                width = height;
            }
            base.LayoutChildren(x, y, width, height);
        }

        protected override global::Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            if (size.IsZero) {
                return base.OnMeasure(widthConstraint, heightConstraint);
            }
            return new global::Xamarin.Forms.SizeRequest(size);
        }

        private void ControlTouch_OnCompleted(global::Xamarin.Forms.VisualElement sender, global::TouchEffect.EventArgs.TouchCompletedEventArgs args) {
            Completed?.Invoke(this, args);
        }

        private static void OnIconGlyphPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is global::SylaLia.Plugin.IconFont.CampusIcon glyph)) {
                throw new global::System.ArgumentException("TouchableIconControl IconGlyph misconfiguration");
            }
            control.Icon.Icon = glyph;
        }

        private static void OnColorPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is global::Xamarin.Forms.Color color)) {
                throw new global::System.ArgumentException("TouchableIconControl Color misconfiguration");
            }
            control.BorderContainer.BackgroundColor = color;
        }

        private static void OnTintColorPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is global::Xamarin.Forms.Color tintColor)) {
                throw new global::System.ArgumentException("TouchableIconControl TintColor misconfiguration");
            }
            control.Icon.Color = tintColor;
            if (control.BorderColor.IsDefault && control.BorderThickness != 0) {
                control.BorderContainer.Border.Color = tintColor;
            }
        }

        private static void OnSizePropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is int newSize)) {
                throw new global::System.ArgumentException("TouchableIconControl Size misconfiguration");
            }
            control.ApplySize(newSize);
        }

        private void ApplySize(int size) {
            this.size = new global::Xamarin.Forms.Size(size, size);
            global::Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(BorderContainer, global::Xamarin.Forms.AbsoluteLayoutFlags.None);
            global::Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(BorderContainer, new global::Xamarin.Forms.Rectangle(0d, 0d, size, size));
        }

        private static void OnOuterPaddingPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is int outerPadding)) {
                throw new global::System.ArgumentException("TouchableIconControl OuterPadding misconfiguration");
            }
            control.BorderContainer.Margin = new global::Xamarin.Forms.Thickness(outerPadding);
        }

        private static void OnInnerPaddingPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is int innerPadding)) {
                throw new global::System.ArgumentException("TouchableIconControl InnerPadding misconfiguration");
            }
            control.SetInnerPadding(innerPadding);
        }

        private void SetInnerPadding(int innerPadding) {
            _innerPadding = innerPadding;
            UpdateIconMargin();
        }

        private static void OnIconPositionPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is global::Xamarin.Forms.Thickness iconPosition)) {
                throw new global::System.ArgumentException("TouchableIconControl IconPosition misconfiguration");
            }
            control.SetIconPosition(iconPosition);
        }

        private void SetIconPosition(global::Xamarin.Forms.Thickness iconPosition) {
            _iconPosition = IsAdaptiveFlowDirection && LayoutEx.IsRightToLeft
                ? new global::Xamarin.Forms.Thickness(0d, iconPosition.Top, iconPosition.Right, 0d)
                : new global::Xamarin.Forms.Thickness(iconPosition.Left, iconPosition.Top, 0d, 0d);
            UpdateIconMargin();
        }

        private void UpdateIconMargin() {
            Icon.Margin = new global::Xamarin.Forms.Thickness(
                _iconPosition.Left + _innerPadding,
                _iconPosition.Top + _innerPadding,
                _iconPosition.Right + _innerPadding,
                _iconPosition.Bottom + _innerPadding);
        }

        private static void OnBorderThicknessPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is int borderThickness)) {
                throw new global::System.ArgumentException("TouchableIconControl BorderThickness misconfiguration");
            }
            if (control.BorderColor.IsDefault) {
                control.BorderContainer.Border.Color = control.TintColor;
            }
            control.BorderContainer.Border.Thickness = borderThickness;
        }

        private static void OnBorderColorPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is global::Xamarin.Forms.Color borderColor)) {
                throw new global::System.ArgumentException("TouchableIconControl BorderColor misconfiguration");
            }
            control.BorderContainer.Border.Color = borderColor;
        }

        private static void OnIsCirclePropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is bool isCircle)) {
                throw new global::System.ArgumentException("TouchableIconControl IsCircle misconfiguration");
            }
            if (isCircle) {
                control.BorderContainer.SetBinding(
                    global::Xamarin.Forms.PancakeView.PancakeView.CornerRadiusProperty,
                    new global::Xamarin.Forms.Binding("Height", global::Xamarin.Forms.BindingMode.OneWay, new SizeToCornerRadiusConverter(), source: global::Xamarin.Forms.RelativeBindingSource.Self));
                return;
            }
            control.BorderContainer.CornerRadius = 0d;
        }

        private static void OnShowBadgePropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is bool showBadge)) {
                throw new global::System.ArgumentException("TouchableIconControl ShowBadge misconfiguration");
            }
            control.BadgeView.Opacity = showBadge ? 1d : 0d;
        }

        private static void OnBadgeContentPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control)) {
                throw new global::System.ArgumentException("TouchableIconControl BadgeContent misconfiguration");
            }
            if (newValue == null) {
                control.BadgeView.Content = new DefaultBadge();
                return;
            }
            if (!(newValue is global::Xamarin.Forms.View badgeContent)) {
                throw new global::System.ArgumentException("TouchableIconControl BadgeContent misconfiguration");
            }
            control.BadgeView.Content = badgeContent;
        }

        private static void OnIsAdaptiveFlowDirectionPropertyChanged(global::Xamarin.Forms.BindableObject bindable, object oldValue, object newValue) {
            if (!(bindable is TouchableIconControl control) || !(newValue is bool isAdaptive)) {
                throw new global::System.ArgumentException("TouchableIconControl IsAdaptiveFlowDirection misconfiguration");
            }
            control.Icon.RotationY = isAdaptive && LayoutEx.IsRightToLeft ? 180 : 0;
            control.SetIconPosition(control.IconPosition);
        }
    }
}
#pragma warning restore 108
#pragma warning restore 114
