/*
 * A grid around a code entry that fades itself to full opacity while the entry has focus and dims
 * on losing it; tapping the frame focuses the entry.
 */
using System;
using System.Reactive.Linq;
using ReactiveMarbles.ObservableEvents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EntryCodeFrame : Grid
    {
        /// <summary>
        /// Static, so one value is shared by every frame; it is read at each unfocus, so changes
        /// apply from the next fade.
        /// </summary>
        public static double CodeCharUnfocusedOpacity = 0.75;
        
        public EntryCodeFrame()
        {
            InitializeComponent();
            
            // Focus maps to true and unfocus to false, merged so one handler picks the 100 ms fade
            // target.
            CodeEntry.Events().Focused
                .Select(_ => true)
                .Merge(CodeEntry.Events().Unfocused.Select(_ => false))
                .Subscribe(focused =>
                {
                    if (focused) this.FadeTo(1, 100);
                    else         this.FadeTo(CodeCharUnfocusedOpacity, 100);
                });
        }
        
        public bool CodeEntryFocus()
        {
            return CodeEntry.Focus();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            CodeEntry.Focus();
        }
    }
}
