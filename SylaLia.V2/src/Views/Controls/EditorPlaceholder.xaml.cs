using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class EditorPlaceholder : Grid
    {
        /// <summary>
        /// Exposes the inner editor, whose TextChanged and focus events this control already
        /// handles.
        /// </summary>
        public Editor Editor => NoteEditor;

        /// <summary>
        /// Never read or written in this class; focus state is kept in IsFocusedThrottled.
        /// </summary>
        private bool isFocused;
        // Specialized binding with a 70ms throttle. Changes to IsFocusedThrottled fire at least 70ms after changes to IsFocused.
        // IsFocused must remain true/false for at least 70ms before IsFocusedThrottled is updated
        public bool IsFocusedThrottled { get; private set; } = false;

        /// <summary>
        /// OneTime mode: the label copies the value through OnPlaceholderChanged, not through a
        /// live binding.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EditorPlaceholder), null, BindingMode.OneTime, propertyChanged: OnPlaceholderChanged);

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        private static void OnPlaceholderChanged(BindableObject bindable, object oldVal, object newVal)
        {
            ((EditorPlaceholder)bindable).PlaceholderLabel.Text = (string)newVal;
        }

        /// <summary>
        /// The owner type given here is InputView, not EditorPlaceholder; the XAML binds
        /// NoteEditor.Text two-way to this property.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public EditorPlaceholder()
        {
            InitializeComponent();
            Editor.TextChanged += EditorOnTextChanged;

            // only fire events (and Subscriptions) when the value actually changes
            // Without this, as you swipe between tabs, the editor fires a bunch of focus/unfocus events all at once, which causes the keyboard to flicker as the IsVisible is changed multiple times.
            var observableFocusChanged = Editor.Events().Focused.LogInformation(v => $"Editor Focused")
                .Select(_ => true)
                .Merge(Editor.Events().Unfocused.LogInformation(v => $"Editor Unfocused")
                    .Select(_ => false))
                .Throttle(TimeSpan.FromMilliseconds(70))
                .StartWith(Editor.IsFocused)
                .LogInformation(v => $"Editor Focus -> {v}")
                .DistinctUntilChanged()
                .Publish(); // Publish essentially puts this observeable behind a lock of sorts.  Then we then call .Connect() below to "let the queued events through".

            // Subscribes before Connect, so each subscriber sees the StartWith value and every
            // distinct throttled change; the first value is the editor's focus state at
            // construction.
            observableFocusChanged.Subscribe(focused =>
            {
                IsFocusedThrottled = focused;
            });

            // Watches for changes in IsFocusedThrottled and fires off any associated commands (Unfocused).
            observableFocusChanged
                .Where(a => a == false)
                .Subscribe(_ =>
                {
                    // Runs only when a throttled value of false arrives, including the initial
                    // false from StartWith when the editor starts unfocused; a null command or a
                    // CanExecute of false skips it.
                    if (UnfocusedCommand?.CanExecute(Unit.Default) ?? false)
                    {
                        UnfocusedCommand.Execute(Unit.Default);
                    }
                });
            // used in conjunction with .Publish() above.  This "unlocks" the events and lets all the Subscribes attach.
            observableFocusChanged.Connect();
        }

        /// <summary>
        /// Empty body: calling this has no effect.
        /// </summary>
        public void TryFocus()
        {
        }

        /// <summary>
        /// Empty body: calling this has no effect.
        /// </summary>
        public void TryUnfocus()
        {
        }

        private void EditorOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Null and empty both count as no text, so the hint label shows again once the user
            // clears the field.
            bool hasText = !String.IsNullOrEmpty(NoteEditor.Text);
            PlaceholderLabel.IsVisible = !hasText;
        }

        public static readonly BindableProperty UnfocusedCommandProperty = BindableProperty.Create(nameof(UnfocusedCommand), typeof(ICommand), typeof(EditorPlaceholder), null, BindingMode.OneTime, propertyChanged: null);

        public ICommand UnfocusedCommand
        {
            get { return (ICommand)GetValue(UnfocusedCommandProperty); }
            set { SetValue(UnfocusedCommandProperty, value); }
        }
    }
}
