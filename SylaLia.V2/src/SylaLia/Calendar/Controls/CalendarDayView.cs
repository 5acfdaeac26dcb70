/*
 * A day-number cell for the calendar grid that remembers its grid position and date, and bolds
 * itself when its date is today. CalendarView uses Row and Column to find the selection marker
 * behind the cell, and calls Reset to undo selection bolding.
 */
using System;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;

namespace SylaLia.Calendar.Controls
{
    public class CalendarDayView : AutoSizeLabel
    {
        private readonly Color initialTextColor;
        private readonly Color todayTextColor;

        private DateTime date;

        public CalendarDayView(int row, int column, Color textColor, Color todayTextColor)
        {
            VerticalTextAlignment = TextAlignment.Center;
            HorizontalTextAlignment = TextAlignment.Center;
            TextColor = initialTextColor = textColor;
            FontSize = 18.0;
            MinFontSize = 8.0;
            Row = row;
            Column = column;
            this.todayTextColor = todayTextColor;
        }

        /// <summary>
        /// Restores the same today-only bold rule as the Date setter, so a deselected day stays
        /// bold only if it is today.
        /// </summary>
        public void Reset()
            => FontAttributes = Date.Date == DateTime.Today ? FontAttributes.Bold : FontAttributes.None;

        public int Row { get; }

        public int Column { get; }

        public DateTime Date
        {
            get => date;
            set
            {
                date = value;
                // Compares only the date part, so any time of day on today's date counts as today.
                FontAttributes = date.Date == DateTime.Today ? FontAttributes.Bold : FontAttributes.None;
            }
        }
    }
}
