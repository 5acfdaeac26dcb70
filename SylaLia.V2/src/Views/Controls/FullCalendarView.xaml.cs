/*
 * Shifts the calendar's displayed month by one, either from a horizontal swipe or from a tap on
 * one of the two arrows. Swipes pass their direction straight to the month update, while arrow
 * taps are first mapped through the layout direction.
 */
using System;
using SylaLia.Plugin.IconFont;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullCalendarView
    {
        public FullCalendarView()
        {
            InitializeComponent();
        }
        
        private void OnSwiped(object sender, HorizontalSwipeEventArgs e)
        {
            UpdateMonth(e.Type == HorizontalSwipeType.Next);
        }
        
        private void LeftArrowOnClicked(object sender, EventArgs e)
        {
            ArrowOnClicked(isNext: false);
        }

        private void RightArrowOnClicked(object sender, EventArgs e)
        {
            ArrowOnClicked(isNext: true);
        }

        private void ArrowOnClicked(bool isNext)
        {
            // In right-to-left layout the arrows swap meaning: with IsRightToLeft true, the left
            // arrow (isNext false) yields true and advances the month.
            UpdateMonth(LayoutEx.IsRightToLeft && !isNext ||
                        !LayoutEx.IsRightToLeft && isNext);
        }

        private void UpdateMonth(bool isNext)
        {
            // The month is shifted one step and assigned back to CalendarView.
            CalendarView.Month = CalendarView.Month.AddMonths(isNext? 1 : -1);
        }
    }
}
