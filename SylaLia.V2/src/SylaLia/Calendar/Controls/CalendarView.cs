/*
 * A month calendar laid out as a grid: one title row of weekday names above six rows of seven day
 * cells, each with a hidden circular marker behind it that shows the selection. Day cells are
 * created only on the first SizeChanged with a non-zero size, because the marker size depends on
 * the measured cell. After that, every UpdateDaysNumbers call refills the grid. Month and
 * SelectedDate are two-way bindable. Selecting a date in another month switches Month, and the
 * refill then re-applies the selection. Tapping a day toggles it as the selected date.
 */
using System;
using System.Globalization;
using SylaLia.V2;
using SylaLia.V2.Views;
using SylaLia.V2.Views.Controls;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using Serilog;
using Xamarin.Forms;

namespace SylaLia.Calendar.Controls
{
    public class CalendarView : Grid
    {
        /// <summary>
        /// Captured once when the type is initialised, then used as the default for Month,
        /// MonthInfo and SelectedDate.
        /// </summary>
        private static readonly DateTime dateNow = DateTime.Now.Date;

        private static readonly DateTimeFormatInfo dateTimeFormat = Localize.Culture.DateTimeFormat;
        private static readonly CultureInfo culture = Localize.Culture;

        public static readonly BindableProperty MonthProperty =
                    BindableProperty.Create(nameof(Month),
                        typeof(DateTime), typeof(CalendarView), dateNow,
                        BindingMode.TwoWay, null, OnMonthChanged);

        /// <summary>
        /// OneWayToSource: the control computes the localized month heading and pushes it out to
        /// whatever is bound.
        /// </summary>
        public static readonly BindableProperty MonthInfoProperty =
                    BindableProperty.Create(nameof(MonthInfo),
                        typeof(string), typeof(CalendarView), GetMonthInfo(dateNow),
                        BindingMode.OneWayToSource);

        public static readonly BindableProperty SelectedDateProperty =
                    BindableProperty.Create(nameof(SelectedDate),
                        typeof(DateTime?), typeof(CalendarView), dateNow,
                        BindingMode.TwoWay, null, SelectedDateChanged);

        /// <summary>
        /// UpdateColors recolors existing cells when either color changes. Title color needs no
        /// callback because each title label binds to DayTitleColor.
        /// </summary>
        public static readonly BindableProperty DaySelectedColorProperty =
                    BindableProperty.Create(nameof(DaySelectedColor),
                        typeof(Color), typeof(CalendarView), Color.Blue,
                        BindingMode.OneTime, null, UpdateColors);

        public static readonly BindableProperty DayTitleColorProperty =
                    BindableProperty.Create(nameof(DayTitleColor),
                        typeof(Color), typeof(CalendarView), Color.Gray,
                        BindingMode.OneTime);

        public static readonly BindableProperty DayTextColorProperty =
                    BindableProperty.Create(nameof(DayTextColor),
                        typeof(Color), typeof(CalendarView), Color.Black,
                        BindingMode.OneTime, null, UpdateColors);

        /// <summary>
        /// Side of the largest square that fits in a day cell. Example: 350x320 gives min(350/7,
        /// (320-20)/6) = 50.
        /// </summary>
        private double minCellSide;
        /// <summary>
        /// Stays false until the first sized layout, so month changes before then do not try to
        /// fill the grid.
        /// </summary>
        private bool layoutHasSize;

        private CalendarDayView _selectedDayView;
        private const int RowsCount = 6;
        private const int ColumnCount = 7;
        private const double _titleHeight = 20;

        private readonly CalendarDayView[,] _labels = new CalendarDayView[RowsCount, ColumnCount];
        private readonly BoxView[,] _selections = new BoxView[RowsCount, ColumnCount];
        private BoxView _selectedView;

        public CalendarView()
        {
            FlowDirection = LayoutEx.FlowDirection;
            Margin = new Thickness(0.0);

            SetGrid();

            SetDayTitles();

            SizeChanged += (sender, args) =>
            {
                if (Width <= 0 || Height <= 0)
                    return;
                // CreateSelectionView reads this value when a cell is first created.
                minCellSide = Math.Min(Width / 7.0, (Height - _titleHeight) / RowsCount);
                layoutHasSize = true;
                UpdateDaysNumbers();
            };
        }

        /// <summary>
        /// Gets or sets the month for the calendar dates labels.
        /// </summary>
        /// <value>The month.</value>
        public DateTime Month
        {
            get => (DateTime)GetValue(MonthProperty);
            set
            {
                // Stores the first day of the month. Bindings call SetValue directly and skip this
                // setter, which is why UpdateDaysNumbers rebuilds its own month start and
                // OnMonthChanged recomputes MonthInfo.
                SetValue(MonthProperty, new DateTime(value.Year, value.Month, 1));
                MonthInfo = GetMonthInfo(value);
            }
        }

        public string MonthInfo
        {
            get => (string)GetValue(MonthInfoProperty);
            set => SetValue(MonthInfoProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            // Strips the time part, and a null value stays null.
            set => SetValue(SelectedDateProperty, value?.Date ?? value);
        }

        public Color DaySelectedColor
        {
            get => (Color)GetValue(DaySelectedColorProperty);
            set => SetValue(DaySelectedColorProperty, value);
        }

        public Color DayTitleColor
        {
            get => (Color)GetValue(DayTitleColorProperty);
            set => SetValue(DayTitleColorProperty, value);
        }

        public Color DayTextColor
        {
            get => (Color)GetValue(DayTextColorProperty);
            set => SetValue(DayTextColorProperty, value);
        }

        private void UpdateDaysNumbers()
        {
            try
            {
                var beginingOfMonth = new DateTime(Month.Year, Month.Month, 1);
                // Example: the week starts Monday (1) and the month starts Wednesday (3). The
                // offset is 1-3 = -2, so the grid starts two days earlier on a Monday.
                var dayOfWeek = (int)dateTimeFormat.FirstDayOfWeek - (int)beginingOfMonth.DayOfWeek;

                // A positive offset would start the grid after the 1st. Example: a month starting
                // Sunday (0) gives 1-0 = 1, which becomes -6, the previous Monday. The offset is
                // at most 6 days and a month has at most 31 days, so the 42 cells always cover the
                // whole month.
                if (dayOfWeek > 0)
                    dayOfWeek -= 7;
                var day = beginingOfMonth.AddDays(dayOfWeek);

                // Read before the selection is cleared so the same date can be re-selected in the
                // refilled grid.
                var selectedDate = SelectedDate?.Date;
                RemoveSelection();

                for (var i = 0; i < RowsCount; i++)
                {
                    for (var j = 0; j < ColumnCount; j++)
                    {
                        // Creates the cell on the first fill, and reuses it on every later fill.
                        var label = _labels[i, j] ?? SetDayView(i, j);
                        label.Text = day.Day.ToString();
                        label.Date = day;
                        // Days from the neighbouring months are dimmed.
                        label.Opacity = day.Month == beginingOfMonth.Month ? 1.0 : 0.3;
                        if (day.Date == selectedDate)
                            SelectDay(label);
                        day = day.AddDays(1);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, which leaves the grid as it was partly filled.
                Serilog.Log.Logger.Error(ex);
            }
        }

        private static void OnMonthChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var obj = (CalendarView)bindable;
            if (obj != null)
                obj.MonthInfo = GetMonthInfo((DateTime)newVal);
            // Before the first sized layout only the heading is updated. The grid is filled later
            // from SizeChanged.
            if (obj != null && obj.layoutHasSize)
                obj.UpdateDaysNumbers();
        }

        private static void SelectedDateChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var calendarView = (CalendarView)bindable;
            var selectedDate = (DateTime?)newVal;
            selectedDate = selectedDate?.Date;
            var month = calendarView.Month;
            // A date outside the displayed month switches Month. UpdateDaysNumbers then selects it
            // while refilling, so selecting here would be premature.
            if (selectedDate != null
                && (month.Month != selectedDate?.Month || month.Year != selectedDate?.Year))
            {
                calendarView.Month = selectedDate.Value.Date;
                return;
            }
            // A null date reaches here and only clears the previous selection.
            calendarView.SelectDay(selectedDate);
        }

        private void RemoveSelection()
        {
            if (_selectedView != null)
                _selectedView.Opacity = 0.0;

            // Reset re-applies the today-only bolding that SelectDay overrode.
            _selectedDayView?.Reset();
        }

        private void SelectDay(DateTime? selectedDate)
        {
            RemoveSelection();
            CalendarDayView selectedDayView = null;
            // The 42 dates are consecutive, so at most one cell matches. Cells that are still null
            // before the first layout are skipped.
            if (selectedDate != null)
            {
                var labels = _labels;
                var rows = labels.GetUpperBound(0);
                var columns = labels.GetUpperBound(1);
                for (var i = labels.GetLowerBound(0); i <= rows; ++i)
                {
                    for (var j = labels.GetLowerBound(1); j <= columns; ++j)
                    {
                        var label = labels[i, j];
                        if (label != null && label.Date == selectedDate.Value)
                            selectedDayView = label;
                    }
                }
            }

            // When no cell matches, the overload receives null and does nothing, leaving the grid
            // with no selection.
            SelectDay(selectedDayView);
        }

        private void SelectDay(CalendarDayView day)
        {
            if (day == null)
                return;

            _selections[day.Row, day.Column].Opacity = 1.0;
            day.FontAttributes = FontAttributes.Bold;

            _selectedDayView = day;
            _selectedView = _selections[day.Row, day.Column];
        }

        private static string GetMonthInfo(DateTime val)
        {
            // Localized month name followed by the year, using the culture's DateTimeFormat.
            return $"{dateTimeFormat.GetMonthName(val.Month)} {val.Year}";
        }

        private CalendarDayView SetDayView(int row, int column)
        {
            var selectionView = CreateSelectionView();
            var day = new CalendarDayView(row, column, DayTextColor, DayTextColor);

            _selections[row, column] = selectionView;
            _labels[row, column] = day;

            // Row offset by one because grid row 0 holds the weekday titles. The marker is added
            // first so the label is drawn over it.
            Children.Add(selectionView, column, row + 1);
            Children.Add(day, column, row + 1);
            AddedTapGestureRecognizer(day);

            return day;
        }

        private void AddedTapGestureRecognizer(Label lable)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            lable.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void OnTapped(object sender, EventArgs e)
        {
            var targetDate = (sender as CalendarDayView)?.Date.Date;
            var selectedDate = SelectedDate?.Date;
            // Tapping the already selected day clears the selection. Tapping a dimmed day from
            // another month triggers a month switch through SelectedDateChanged.
            SelectedDate = targetDate == selectedDate ? null : targetDate;
        }

        private void SetDayTitles()
        {
            // When UseFirstLatterOfDayName is not true, full abbreviated names are shown at size
            // 16, shrinking to 8. Otherwise only the uppercased first character is shown at a
            // fixed 14.
            var useFirstChar = !Localize.UseFirstLatterOfDayName.IsTrueValue();
            var titleFont = useFirstChar ? 16 : 14;
            var minTitleFont = useFirstChar ? 8 : titleFont;

            for (var i = 0; i < ColumnCount; ++i)
            {
                // Rotates the names so column 0 is the culture's first day of the week. With
                // Monday (1), column 6 gives (1+6)%7 = 0, Sunday.
                var title = dateTimeFormat.AbbreviatedDayNames[((int) dateTimeFormat.FirstDayOfWeek + i)%7];
                if (!useFirstChar)
                    title = $"{title[0]}".ToUpper(culture);
                
                var label = new AutoSizeLabel
                {
                    Text = title,
                    TextColor = DayTitleColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(1, 0),
                    FontSize = titleFont,
                    MinFontSize = minTitleFont
                };
                // Keeps the title color following DayTitleColor after construction.
                label.SetBinding(Label.TextColorProperty,
                    new Binding(nameof(DayTitleColor), BindingMode.OneWay, source: this));
                Children.Add(label, i, 0);
            }
        }

        private BoxView CreateSelectionView()
        {
            var boxView = new BoxView
            {
                Color = DaySelectedColor,
                Opacity = 0.0,
                HeightRequest = minCellSide,
                WidthRequest = minCellSide,
                CornerRadius = minCellSide / 2.0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            return boxView;
        }

        private static void UpdateColors(BindableObject bindable, object oldvalue, object newvalue)
        {
            var calendarView = (CalendarView)bindable;
            // Guards the loop below, which indexes every cell and marker.
            if (calendarView._labels[0, 0].IsDefault())
                return;
            for (var i = 0; i < RowsCount; ++i)
            {
                for (var j = 0; j < ColumnCount; ++j)
                {
                    calendarView._labels[i, j].TextColor = calendarView.DayTextColor;
                    calendarView._selections[i, j].Color = calendarView.DaySelectedColor;
                }
            }

            // Re-bolds the selected day after the loop.
            if (calendarView._selectedDayView != null) 
                calendarView._selectedDayView.FontAttributes = FontAttributes.Bold;
        }

        private void SetGrid()
        {
            // Zero spacing keeps each cell exactly Width/7 wide, matching the minCellSide
            // calculation.
            ColumnSpacing = 0;
            RowSpacing = 0;
            
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(_titleHeight, GridUnitType.Absolute)},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition { Height = GridLength.Star},
                new RowDefinition { Height = GridLength.Star},
            };

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = GridLength.Star},
                new ColumnDefinition { Width = GridLength.Star},
            };
        }
    }
}
