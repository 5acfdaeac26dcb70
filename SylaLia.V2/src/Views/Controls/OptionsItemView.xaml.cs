/*
 * A reusable options row built on BaseGrid that copies four bindable properties into named child
 * elements: Text goes to ItemLabel, CaptionText to CaptionLabel, ArrowIsVisible to ArrowIcon, and
 * TouchCommand drives the row's opacity. Each property's static change callback casts the bindable
 * and the new value, and throws ArgumentException when either has an unexpected type. The
 * TouchCommand callback accepts only a ReactiveCommand<Unit, Unit>, and the row is dimmed while
 * that command cannot execute.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ReactiveUI;
using SylaLia.V2.Views.Layouts;
using System.Windows.Input;
using System.Reactive;
using System.Reactive.Linq;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsItemView : BaseGrid
    {
        /// <summary>
        /// Each non-null value assigned here reaches OnTouchCommandChanged, which subscribes to
        /// that command's CanExecute stream.
        /// </summary>
        public static readonly BindableProperty TouchCommandProperty = BindableProperty.Create(
            nameof(TouchCommand),
            typeof(ICommand),
            typeof(OptionsItemView),
            null,
            BindingMode.OneTime,
            propertyChanged: OnTouchCommandPropertyChanged);

        public ICommand TouchCommand
        {
            get => (ICommand)GetValue(TouchCommandProperty);
            set => SetValue(TouchCommandProperty, value);
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(OptionsItemView),
            string.Empty,
            BindingMode.OneTime,
            propertyChanged: OnTextPropertyChanged);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(
            nameof(CaptionText),
            typeof(string),
            typeof(OptionsItemView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: OnCaptionTextPropertyChanged);

        public string CaptionText
        {
            get => (string)GetValue(CaptionTextProperty);
            set => SetValue(CaptionTextProperty, value);
        }


        public static readonly BindableProperty ArrowIsVisibleProperty = BindableProperty.Create(
            nameof(ArrowIsVisible),
            typeof(bool),
            typeof(OptionsItemView),
            true,
            BindingMode.OneTime,
            propertyChanged: OnArrowIsVisiblePropertyChanged);

        public bool ArrowIsVisible
        {
            get => (bool)GetValue(ArrowIsVisibleProperty);
            set => SetValue(ArrowIsVisibleProperty, value);
        }

        public OptionsItemView()
        {
            InitializeComponent();
        }

        private static void OnTextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as OptionsItemView;
            // A null Text, or a bindable that is not an OptionsItemView, throws instead of
            // clearing the label. An empty string is a valid value and passes through.
            var text = (control is null ? null : newvalue as string) ?? throw new System.ArgumentException("OptionsItemView Text misconfiguration");
            control.ItemLabel.Text = text;
        }

        private static void OnCaptionTextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as OptionsItemView;
            // A null caption is ignored, so the label keeps whatever text it last showed.
            if (newvalue is null)
                return;
            var text = (control is null ? null : newvalue as string) ?? throw new System.ArgumentException("OptionsItemView CaptionText misconfiguration");
            control.CaptionLabel.Text = text;
        }

        private static void OnArrowIsVisiblePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var control = bindable as OptionsItemView;
            // The type test is made on the bindable itself, so control cannot be null below. A
            // null or non-bool value throws.
            var isVisible = (bindable is OptionsItemView && newvalue is bool) ? (bool)newvalue : throw new System.ArgumentException("OptionsItemView ArrowIsVisible misconfiguration");
            control.ArrowIcon.IsVisible = isVisible;
        }

        private static void OnTouchCommandPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Clearing the command returns early, and any existing opacity subscription stays in
            // place.
            if (newvalue is null)
                return;
            var control = bindable as OptionsItemView;
            // Other ICommand implementations throw here, even though the property is declared as
            // ICommand.
            var command = (control is null ? null : newvalue as ReactiveCommand<Unit, Unit>) ?? throw new System.ArgumentException("OptionsItemView TouchCommand misconfiguration");
            control.OnTouchCommandChanged(command);
        }

        private void OnTouchCommandChanged(ReactiveCommand<Unit, Unit> command)
        {
            // StartWith(false) shows the row at half opacity until CanExecute first emits.
            // ObserveOn moves each update onto the UI thread before Opacity is set.
            command
                .CanExecute
                .StartWith(false)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canExecute =>
                {
                    // For example, CanExecute emitting false gives 0.5 and emitting true gives
                    // 1.0.
                    Opacity = canExecute ? 1.0 : 0.5;
                });
        }
    }
}
