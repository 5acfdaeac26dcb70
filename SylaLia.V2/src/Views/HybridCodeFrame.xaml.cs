/*
 * A code-input control that shows one cell per expected character while the actual typing goes
 * into a hidden entry. Setting FixedLenght builds the cell array, limits the entry's length and
 * binds the cells to the layout. Each later Code change copies the characters into those cells and
 * highlights the first empty one. Code values set before FixedLenght are not applied to cells
 * until Code changes again.
 */
using System;
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HybridCodeFrame : Grid
    {
        private CellChar[] userCodeSymbols;

        public static readonly BindableProperty FixedLenghtProperty =
            BindableProperty.Create
            (
                nameof(FixedLenght),
                typeof(int),
                typeof(HybridCodeFrame),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnFixedLenghtPropertyChanged
            );

        public int FixedLenght
        {
            set => SetValue(FixedLenghtProperty, value);
            get => (int) GetValue(FixedLenghtProperty);
        }

        private static void OnFixedLenghtPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var @this = bindable as HybridCodeFrame;

            // A null value leaves the current cells and entry limit untouched.
            if (newvalue is null)
            {
                return;
            }

            var newLength = @this is not null && newvalue is int value
                ? value
                : throw new ArgumentException("HybridCodeFrame FixedLenght misconfiguration");

            // Zero or negative lengths are ignored, so the previous cells stay in place.
            if (newLength < 1)
            {
                return;
            }

            @this!.hiddenCodeEntry.MaxLength = newLength;
            // A length of 4 gives four fresh cells with only cell 0 highlighted, marking where the
            // first character goes.
            @this.userCodeSymbols = Enumerable
                .Range(0, newLength)
                .Select(i => new CellChar {Highlighted = i == 0})
                .ToArray();
            // Rebinding replaces all cells, so characters shown before are dropped until Code is
            // set again.
            BindableLayout.SetItemsSource(@this.cellsLayout, @this.userCodeSymbols);
        }

        public static readonly BindableProperty CodeProperty =
            BindableProperty.Create
            (
                nameof(Code),
                typeof(string),
                typeof(HybridCodeFrame),
                null,
                BindingMode.TwoWay,
                propertyChanged: OnCodePropertyChanged
            );

        public string Code
        {
            set => SetValue(CodeProperty, value);
            get => (string) GetValue(CodeProperty);
        }

        private static void OnCodePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var @this = bindable as HybridCodeFrame;

            // A null code returns early, so the cells keep their last values rather than being
            // cleared.
            if (newvalue is null)
            {
                return;
            }

            var newCode = @this is not null && newvalue is string value
                ? value
                : throw new ArgumentException("HybridCodeFrame FixedLenght misconfiguration");

            @this.RevalidateSymbols(newCode);
        }

        /// <summary>
        /// For 4 cells and code "12", the values become '1', '2', '\0', '\0', and only cell 2 is
        /// highlighted. For "1234" no cell is highlighted, and characters beyond the cell count are
        /// ignored.
        /// </summary>
        private void RevalidateSymbols(string code)
        {
            // Before FixedLenght has built the cells, the array is null and nothing is updated.
            if (userCodeSymbols.IsNullOrEmpty())
            {
                return;
            }

            var userCodeLength = code?.Length ?? 0;
            // Becomes true once a highlight is placed, so at most one cell is highlighted.
            var expectedSymbolPassed = false;

            for (var i = 0; i < userCodeSymbols.Length; i++)
            {
                var expectedChar = i < userCodeLength
                    ? code[i]
                    : default;

                userCodeSymbols[i].Value = expectedChar;

                // A '\0' inside the code counts as an empty cell and can take the highlight.
                if (!expectedChar.IsDefaultStruct() || expectedSymbolPassed)
                {
                    userCodeSymbols[i].Highlighted = false;
                    continue;
                }

                userCodeSymbols[i].Highlighted = true;
                expectedSymbolPassed = true;
            }
        }

        /// <summary>
        /// Registered without a change callback, so this class's code only stores the value.
        /// </summary>
        public static readonly BindableProperty RemainSecondsProperty =
            BindableProperty.Create(nameof(RemainSeconds), typeof(int), typeof(HybridCodeFrame), 0);

        public int RemainSeconds
        {
            set => SetValue(RemainSecondsProperty, value);
            get => (int) GetValue(RemainSecondsProperty);
        }

        /// <summary>
        /// Stored only; nothing in this class invokes the command.
        /// </summary>
        public static readonly BindableProperty ResetCommandProperty =
            BindableProperty.Create(nameof(ResetCommand), typeof(System.Windows.Input.ICommand), typeof(HybridCodeFrame), null);

        public System.Windows.Input.ICommand ResetCommand
        {
            set => SetValue(ResetCommandProperty, value);
            get => (System.Windows.Input.ICommand) GetValue(ResetCommandProperty);
        }

        public HybridCodeFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the result of the Focus request on the hidden entry.
        /// </summary>
        public bool CodeEntryFocus()
        {
            return hiddenCodeEntry.Focus();
        }

        /// <summary>
        /// Tapping anywhere on the frame focuses the hidden entry so that typing reaches it.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            hiddenCodeEntry.Focus();
        }
    }
}
