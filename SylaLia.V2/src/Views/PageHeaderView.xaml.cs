/*
 * Builds a page header whose visible parts are chosen by a bindable header type, and which shows a
 * bound title and a bound date interval. Each of the three bindable properties has a static change
 * callback. The callback checks the target and the new value, then updates the named child
 * elements that InitializeComponent creates. The type callback passes the value to
 * HandleHeaderTypeChange, which turns the user picture, back button, name labels, title and
 * interval label on or off as a group. The title and interval callbacks only write label text and
 * never change visibility.
 */
using System;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageHeaderView : Grid
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so a header left at the default
        /// None keeps whatever visibility the XAML markup declares.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(
            "Type",
            typeof(HeaderType),
            typeof(PageHeaderView),
            HeaderType.None,
            propertyChanged: OnHeaderTypePropertyChanged,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The default interval is null, so the interval label keeps its markup text until a
        /// non-null interval is bound.
        /// </summary>
        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(
            "Interval",
            typeof(DateTimeInterval),
            typeof(PageHeaderView),
            default(DateTimeInterval),
            BindingMode.OneWay,
            propertyChanged: OnIntervalPropertyChanged);

        /// <summary>
        /// The default is a localized string, but the change callback is not raised for a default
        /// value, so TitleLabel shows it only if the markup sets the same text.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title",
            typeof(string),
            typeof(PageHeaderView),
            Campus.Common.SharedHelpers.Resources.Localize.Campus,
            BindingMode.OneWay,
            propertyChanged: OnTitlePropertyChanged);

        private static void OnHeaderTypePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var pageHeaderView = bindable as PageHeaderView;
            HeaderType pageHeaderType;

            // Throws when the view is not a PageHeaderView or the value is not a HeaderType,
            // instead of failing later on a null view.
            if (bindable is PageHeaderView && newvalue is HeaderType)
            {
                pageHeaderType = (HeaderType) newvalue;
            }
            else
            {
                throw new ArgumentException("PageHeaderView Type misconfiguration");
            }

            pageHeaderView.HandleHeaderTypeChange(pageHeaderType);
        }

        private static void OnTitlePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var title = newvalue as string;
            // A null title is ignored, so the label keeps its previous text rather than being
            // cleared.
            if (title == null)
            {
                return;
            }

            var pageHeaderView = bindable as PageHeaderView;
            if (!(bindable is PageHeaderView))
            {
                throw new ArgumentException("PageHeaderView Title misconfiguration");
            }

            pageHeaderView.TitleLabel.Text = title;
        }

        private static void OnIntervalPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var interval = newvalue as DateTimeInterval;
            // A null interval leaves the previous interval text in place.
            if (interval == null)
            {
                return;
            }

            var pageHeaderView = bindable as PageHeaderView;
            if (!(bindable is PageHeaderView))
            {
                throw new ArgumentException("PageHeaderView Interval misconfiguration");
            }

            // Both ends use the same localized short date format and are joined with " - ", so the
            // label reads as begin date, dash, end date.
            pageHeaderView.IntervalLabel.Text = interval.BeginTime.ToString(Campus.Common.SharedHelpers.Resources.Localize.ScheduleShortDateFormat) + " - " +
                                           interval.EndTime.ToString(Campus.Common.SharedHelpers.Resources.Localize.ScheduleShortDateFormat);
        }

        private void HandleHeaderTypeChange(HeaderType headerType)
        {
            switch (headerType)
            {
                case HeaderType.UserInfo:
                    UserPicture.IsVisible = true;
                    BackButton.IsVisible = false;
                    UserNameLabel.IsVisible = true;
                    SchoolNameLabel.IsVisible = true;
                    TitleLabel.IsVisible = false;
                    IntervalLabel.IsVisible = false;
                    break;

                case HeaderType.Back:
                // BackWithInterval uses the same layout as Back, and the step after the switch
                // then shows the interval label.
                case HeaderType.BackWithInterval:
                    UserPicture.IsVisible = false;
                    BackButton.IsVisible = true;
                    UserNameLabel.IsVisible = false;
                    SchoolNameLabel.IsVisible = false;
                    TitleLabel.IsVisible = true;
                    IntervalLabel.IsVisible = false;
                    break;

                // Covers None and any other value: only the title is shown.
                default:
                    UserPicture.IsVisible = false;
                    BackButton.IsVisible = false;
                    UserNameLabel.IsVisible = false;
                    SchoolNameLabel.IsVisible = false;
                    TitleLabel.IsVisible = true;
                    IntervalLabel.IsVisible = false;
                    break;
            }

            // This runs after the switch because the shared Back case always hides the interval
            // label first.
            if (headerType == HeaderType.BackWithInterval)
            {
                IntervalLabel.IsVisible = true;
            }
        }

        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public DateTimeInterval Interval
        {
            get => (DateTimeInterval) GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }

        public HeaderType Type
        {
            get => (HeaderType) GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public PageHeaderView()
        {
            // This creates the named labels, picture and button, which every change callback
            // writes to.
            InitializeComponent();
        }
    }
}
