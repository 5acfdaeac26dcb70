/*
 * Wraps a Grid that pushes an image source, a CampusIcon glyph, a tint color, a size and an offset
 * onto its ItemIcon element, shows or hides its BadgeView element, and re-raises touch completion.
 * Each bindable property has a static changed handler. The handler checks the type of the new
 * value, throws ArgumentException if it does not match, and then copies the value onto the named
 * element. InitializeComponent in the constructor must run before any handler so that ItemIcon and
 * BadgeView exist. Touch completion is forwarded through Completed with this control as the
 * sender.
 */
using System;
using TouchEffect.EventArgs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using SylaLia.Plugin.IconFont;

namespace SylaLia.V2.Views.Controls
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TouchableIconControlLight : Grid
    {
        Size size;

        #region Properties

        /// <summary>
        /// Command bound to this element.
        /// </summary>
        public static readonly BindableProperty ItemCommandProperty = BindableProperty.Create("ItemCommand", typeof(ICommand), typeof(TouchableIconControlLight), null, BindingMode.OneTime, null, null);
        /// <summary>
        /// Uses BindingMode.OneTime by default, so a binding reads its source once and later
        /// changes in the view model do not reach this property. No changed handler is registered,
        /// so the control only stores the value.
        /// </summary>
        public ICommand ItemCommand
        {
            get { return (ICommand)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }

        /// <summary>
        /// Also OneTime and stored only, like ItemCommand.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object), typeof(TouchableIconControlLight), null, BindingMode.OneTime, null, null);
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// The default is string.Empty, and the changed handler fires only when a new value differs
        /// from the current one, so ItemIcon.Source keeps whatever the markup gives it until
        /// IconSource is set.
        /// </summary>
        public static readonly BindableProperty IconSourceProperty =
            BindableProperty.Create(propertyName: "IconSource", returnType: typeof(string), declaringType: typeof(TouchableIconControlLight), defaultValue: string.Empty, propertyChanged: OnIconSourcePropertyChanged);
        public string IconSource
        {
            get { return (string)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }
        /// <summary>
        /// Setting IconSource to null throws, because null is not a string, instead of clearing
        /// ItemIcon.Source.
        /// </summary>
        private static void OnIconSourcePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as TouchableIconControlLight;
            string imageSource;
            if (bindable is TouchableIconControlLight && newvalue is string)
                imageSource = newvalue as string;
            else
                throw new ArgumentException("TouchableIconControlLight IconSource misconfiguration");

            control.ItemIcon.Source = imageSource;
        }

        /// <summary>
        /// The default is default(CampusIcon), so assigning that same value later raises no change
        /// and leaves ItemIcon.Icon untouched.
        /// </summary>
        public static readonly BindableProperty IconGlyphProperty =
          BindableProperty.Create("IconGlyph", typeof(CampusIcon), typeof(TouchableIconControlLight), default(CampusIcon), BindingMode.OneWay, propertyChanged: OnIconGlyphPropertyChanged);
        public CampusIcon IconGlyph
        {
            get { return (CampusIcon)GetValue(IconGlyphProperty); }
            set { SetValue(IconGlyphProperty, value); }
        }

        /// <summary>
        /// CampusIcon values are boxed, so the type check rejects only values of another type. Any
        /// CampusIcon value is passed through to ItemIcon.Icon.
        /// </summary>
        private static void OnIconGlyphPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as TouchableIconControlLight;
            CampusIcon icon;
            if (bindable is TouchableIconControlLight && newvalue is CampusIcon)
            {
                icon = (CampusIcon)newvalue;
            }
            else
            {
                throw new ArgumentException("TouchableIconControlLight IconGlyph misconfiguration");
            }

            control.ItemIcon.Icon = icon;
        }


        /// <summary>
        /// Raised by ControlTouch_OnCompleted, which passes along the TouchCompletedEventArgs typed
        /// as plain EventArgs.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Color.Default is the default, so ItemIcon.Color changes only once a different color is
        /// assigned.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(propertyName: "TintColor", returnType: typeof(Color), declaringType: typeof(TouchableIconControlLight), defaultValue: Color.Default, propertyChanged: OnTintColorPropertyChanged);
        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        private static void OnTintColorPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as TouchableIconControlLight;
            Color color;
            if (bindable is TouchableIconControlLight && newvalue is Color)
            {
                color = (Color)newvalue;
            }
            else
            {
                throw new ArgumentException("TouchableIconControlLight TintColor misconfiguration");
            }

            control.ItemIcon.Color = color;
        }

        /// <summary>
        /// Defaults to 21. The changed handler goes through ApplySize, so the initial 21 is never
        /// written to ItemIcon.Size unless it is set again after a different value.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(propertyName: "Size", returnType: typeof(int), declaringType: typeof(TouchableIconControlLight), defaultValue: 21, propertyChanged: OnSizePropertyChanged);
        public int Size
        {
            get { return (int)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnSizePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as TouchableIconControlLight;
            int size;
            if (bindable is TouchableIconControlLight && newvalue is int)
            {
                size = (int)newvalue;
            }
            else
            {
                throw new ArgumentException("TouchableIconControlLight Size misconfiguration");
            }

            control.ApplySize(size);
        }

        /// <summary>
        /// Copies the integer straight to ItemIcon.Size with no range check, so zero or negative
        /// sizes pass through.
        /// </summary>
        private void ApplySize(int size)
        {
            ItemIcon.Size = size;
        }

        /// <summary>
        /// Only Left and Top are used. They become translation offsets rather than a margin.
        /// </summary>
        public static readonly BindableProperty IconPositionProperty =
            BindableProperty.Create("IconPosition", typeof(Thickness), typeof(TouchableIconControlLight), null, BindingMode.OneWay, propertyChanged: OnIconPositionPropertyChanged);
        public Thickness IconPosition
        {
            get { return (Thickness)GetValue(IconPositionProperty); }
            set { SetValue(IconPositionProperty, value); }
        }
        private static void OnIconPositionPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as TouchableIconControlLight;
            Thickness iconPosition;
            if (bindable is TouchableIconControlLight && newvalue is Thickness)
            {
                iconPosition = (Thickness)newvalue;
            }
            else
            {
                throw new ArgumentException("TouchableIconControlLight IconPosition misconfiguration");
            }

            control.SetIconPosition(iconPosition);
        }

        /// <summary>
        /// Translation moves the icon where it is drawn without changing layout. For example, new
        /// Thickness(4, -2) gives Left 4 and Top -2, so the icon shifts 4 units right and 2 units
        /// up inside the same cell. Right and Bottom are ignored. The in modifier passes the struct
        /// by read-only reference.
        /// </summary>
        private void SetIconPosition(in Thickness iconPosition)
        {
            ItemIcon.TranslationX = iconPosition.Left;
            ItemIcon.TranslationY = iconPosition.Top;
        }

        /// <summary>
        /// Shows or hides the badge by changing opacity, not visibility.
        /// </summary>
        public static readonly BindableProperty ShowBadgeProperty =
            BindableProperty.Create("ShowBadge", typeof(bool), typeof(TouchableIconControlLight), null, BindingMode.OneWay, propertyChanged: OnShowBadgePropertyChanged);
        public bool ShowBadge
        {
            get { return (bool)GetValue(ShowBadgeProperty); }
            set { SetValue(ShowBadgeProperty, value); }
        }
        /// <summary>
        /// The null check on control is the same as the type test used by the other handlers, since
        /// as returns null for any other type.
        /// </summary>
        private static void OnShowBadgePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as TouchableIconControlLight;
            bool showBadge;

            if (control != null && newvalue is bool)
            {
                showBadge = (bool)newvalue;
            }
            else
            {
                throw new ArgumentException("TouchableIconControlLight ShowBadge misconfiguration");
            }

            // Opacity does not affect layout, so BadgeView keeps its space in the Grid whether it
            // is shown or hidden.
            if (showBadge)
            {
                control.BadgeView.Opacity = 1;
            }
            else
            {
                control.BadgeView.Opacity = 0;
            }
        }

        #endregion
        /// <summary>
        /// InitializeComponent creates the named elements. Property values from markup or code are
        /// applied after the constructor, so the handlers find ItemIcon and BadgeView already set.
        /// </summary>
        public TouchableIconControlLight()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Forwards the touch args unchanged but swaps the sender for this control, so subscribers
        /// see the control rather than the inner element that was touched.
        /// </summary>
        private void ControlTouch_OnCompleted(VisualElement sender, TouchCompletedEventArgs args)
        {
            Completed?.Invoke(this, args);
        }
    }
}
