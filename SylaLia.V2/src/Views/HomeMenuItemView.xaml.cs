/*
 * Presents a home-menu tile whose three bindable properties push their values into named XAML
 * children: the icon, the label, and a container whose opacity follows the command's availability.
 * Each property has a static change callback that casts the bindable back to this view and throws
 * ArgumentException when the value has the wrong type. These callbacks write to ItemView, ItemIcon
 * and ItemLabel, which InitializeComponent sets in the constructor.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeMenuItemView : ContentView
    {
        /// <summary>
        /// OneTime mode applies a bound value when the binding context is set but not on later
        /// source property changes; the same holds for IconGlyph and Text.
        /// </summary>
        public static readonly BindableProperty TouchCommandProperty = BindableProperty.Create(
            propertyName: "TouchCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(HomeMenuItemView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnTouchCommandPropertyChanged);
        public ICommand TouchCommand
        {
            get => (ICommand)GetValue(TouchCommandProperty);
            set => SetValue(TouchCommandProperty, value);
        }
        private static void OnTouchCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A null command is ignored, so the opacity keeps its last value. Any other value must
            // be a ReactiveCommand<Unit, Unit>, not merely an ICommand.
            if (newvalue == null)
                return;

            if (!(bindable is HomeMenuItemView view)
                || !(newvalue is ReactiveCommand<Unit, Unit> command))
                throw new ArgumentException("HomeMenuItemView TouchCommand misconfiguration");

            view.OnTouchCommandChanged(command);
        }
        private void OnTouchCommandChanged(ReactiveCommand<Unit, Unit> command)
        {
            // StartWith(false) dims the tile to 0.5 before the command reports anything. ObserveOn
            // moves each update onto the UI thread. For example, emissions false then true give
            // opacity 0.5, then 0.5, then 1.0.
            command.CanExecute
                .StartWith(false)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canExecute => ItemView.Opacity = canExecute ? 1.0 : 0.5);
        }

        public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create(
            propertyName: "IconGlyph",
            returnType: typeof(SylaLia.Plugin.IconFont.CampusIcon),
            declaringType: typeof(HomeMenuItemView),
            defaultValue: default(SylaLia.Plugin.IconFont.CampusIcon),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnIconGlyphPropertyChanged);
        public SylaLia.Plugin.IconFont.CampusIcon IconGlyph
        {
            get => (SylaLia.Plugin.IconFont.CampusIcon)GetValue(IconGlyphProperty);
            set => SetValue(IconGlyphProperty, value);
        }
        private static void OnIconGlyphPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // This callback has no null guard, so any value that is not a CampusIcon, including
            // null, throws.
            if (!(bindable is HomeMenuItemView view)
                || !(newvalue is SylaLia.Plugin.IconFont.CampusIcon icon))
                throw new ArgumentException("HomeMenuItemView IconGlyph misconfiguration");

            view.ItemIcon.Icon = icon;
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(HomeMenuItemView),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnTextPropertyChanged);
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        private static void OnTextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A null Text fails the string pattern and throws, so clear the label with an empty
            // string.
            if (!(bindable is HomeMenuItemView view)
                || !(newvalue is string text))
                throw new ArgumentException("HomeMenuItemView Text misconfiguration");

            view.ItemLabel.Text = text;
        }

        public HomeMenuItemView()
        {
            InitializeComponent();
        }

    }
}
