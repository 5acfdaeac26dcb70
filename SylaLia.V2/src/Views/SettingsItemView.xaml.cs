/*
 * Builds one row of a settings list whose icon, label, caption, arrow and touch command come from
 * bindable properties. Each property-changed callback checks the new value's type, throws
 * ArgumentException on a mismatch, and copies the value onto a child element named in the XAML.
 * The touch command has to be a ReactiveCommand<Unit, Unit>; its CanExecute stream dims the whole
 * row to half opacity while the command cannot run.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Views.Layouts;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsItemView : BaseGrid
    {
        /// <summary>
        /// OneTime binding means a bound command is read once, when the binding is applied; a later
        /// change in the source does not reach this row.
        /// </summary>
        public static readonly BindableProperty TouchCommandProperty =
            BindableProperty.Create(
                nameof(TouchCommand),
                typeof(ICommand),
                typeof(SettingsItemView),
                default(ICommand),
                BindingMode.OneTime,
                propertyChanged: OnTouchCommandPropertyChanged);

        /// <summary>
        /// The callback runs only when the value actually changes, so a glyph equal to the default
        /// never reaches the child icon, which keeps whatever the XAML gave it.
        /// </summary>
        public static readonly BindableProperty IconGlyphProperty =
            BindableProperty.Create(
                nameof(IconGlyph),
                typeof(CampusIcon),
                typeof(SettingsItemView),
                default(CampusIcon),
                BindingMode.OneTime,
                propertyChanged: OnIconGlyphPropertyChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text),
                typeof(string),
                typeof(SettingsItemView),
                string.Empty,
                BindingMode.OneTime,
                propertyChanged: OnTextPropertyChanged);

        /// <summary>
        /// Unlike the other properties, the caption keeps the default binding mode, so a bound
        /// caption follows later changes in its source.
        /// </summary>
        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText),
                typeof(string),
                typeof(SettingsItemView),
                string.Empty,
                propertyChanged: OnCaptionTextPropertyChanged);

        /// <summary>
        /// With the default of false, the callback does not run until true is set, so the arrow's
        /// visibility comes from the XAML until then.
        /// </summary>
        public static readonly BindableProperty ArrowIsVisibleProperty =
            BindableProperty.Create(nameof(ArrowIsVisible),
                typeof(bool),
                typeof(SettingsItemView),
                false,
                BindingMode.OneTime,
                propertyChanged: OnArrowIsVisiblePropertyChanged);

        public ICommand TouchCommand
        {
            get => (ICommand) GetValue(TouchCommandProperty);

            set => SetValue(TouchCommandProperty, value);
        }

        public CampusIcon IconGlyph
        {
            get => (CampusIcon) GetValue(IconGlyphProperty);

            set => SetValue(IconGlyphProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);

            set => SetValue(TextProperty, value);
        }

        public string CaptionText
        {
            get => (string) GetValue(CaptionTextProperty);

            set => SetValue(CaptionTextProperty, value);
        }

        public bool ArrowIsVisible
        {
            get => (bool) GetValue(ArrowIsVisibleProperty);

            set => SetValue(ArrowIsVisibleProperty, value);
        }

        /// <summary>
        /// InitializeComponent creates the named children (ItemIcon, ItemLabel, CaptionLabel,
        /// ArrowIcon) that every callback below writes to.
        /// </summary>
        public SettingsItemView()
        {
            InitializeComponent();
        }

        private static void OnIconGlyphPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The cast yields null exactly when the type check below fails, so the throw path is
            // taken before view is dereferenced.
            var view = bindable as SettingsItemView;

            CampusIcon icon;

            // Null never passes an is test, so clearing the glyph throws rather than clearing the
            // icon.
            if (bindable is SettingsItemView && newvalue is CampusIcon)
            {
                icon = (CampusIcon) newvalue;
            }
            else
            {
                throw new ArgumentException($"{nameof(SettingsItemView)} {nameof(IconGlyph)} misconfiguration");
            }

            view.ItemIcon.Icon = icon;
        }

        private static void OnTextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = bindable as SettingsItemView;

            string text;

            // Unlike the caption, a null Text fails this check and throws.
            if (bindable is SettingsItemView && newvalue is string)
            {
                text = newvalue as string;
            }
            else
            {
                throw new ArgumentException($"{nameof(SettingsItemView)} {nameof(Text)} misconfiguration");
            }

            view.ItemLabel.Text = text;
        }

        private static void OnCaptionTextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = bindable as SettingsItemView;

            string text;

            // Unlike Text, a null caption is shown as empty; the default string.Empty also leaves
            // the right-aligned caption empty.
            if (bindable is SettingsItemView && (newvalue is string || newvalue == null))
            {
                text = newvalue as string ?? string.Empty;
            }
            else
            {
                throw new ArgumentException($"{nameof(SettingsItemView)} {nameof(CaptionText)} misconfiguration");
            }

            view.CaptionLabel.Text = text;
        }

        private static void OnArrowIsVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = bindable as SettingsItemView;

            bool isVisible;

            // A boxed bool is required; a binding that delivers a string such as "True" throws
            // here.
            if (bindable is SettingsItemView && newvalue is bool)
            {
                isVisible = (bool) newvalue;
            }
            else
            {
                throw new ArgumentException($"{nameof(SettingsItemView)} {nameof(ArrowIsVisible)} misconfiguration");
            }

            view.ArrowIcon.IsVisible = isVisible;
        }

        private static void OnTouchCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var view = bindable as SettingsItemView;
            // Clearing the command returns before any work, so the opacity set by the previous
            // command stays as it was.
            if (newvalue == null)
            {
                return;
            }
            
            ReactiveCommand<Unit, Unit> command;

            // Any other ICommand implementation, such as a plain Command, is rejected with an
            // exception even though the property type is ICommand.
            if (view != null && newvalue is ReactiveCommand<Unit, Unit>)
            {
                command = (ReactiveCommand<Unit, Unit>)newvalue;
            }
            else
            {
                throw new ArgumentException($"{nameof(SettingsItemView)} {nameof(TouchCommand)} misconfiguration");
            }

            view.OnTouchCommandChanged(command);
        }

        private void OnTouchCommandChanged(ReactiveCommand<Unit, Unit> command)
        {
            // StartWith(false) dims the row to 0.5 as soon as the command is assigned, until
            // CanExecute emits its first value. ObserveOn moves each update to the main thread
            // because Opacity is a UI property.
            command.CanExecute.StartWith(false)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(canExecute =>
            {
                if (!canExecute)
                {
                    this.Opacity = 0.5;
                    return;
                }

                this.Opacity = 1d;
            });
        }
    }
}
