/*
 * Maps the Test, Lesson, Homework and Grade widget types to localized plural titles; every other
 * value gives an empty string.
 */
using System;
using System.Globalization;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    /// <summary>
    /// Turns a WidgetType into the localized title of its widget.
    /// </summary>
    public class WidgetTypeToTitleConverter : IValueConverter
    {

        /// <summary>
        /// The culture argument is not read; the title is whatever Localize returns at the moment
        /// the binding converts.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is WidgetType widgetType)
            {
                switch (widgetType)
                {
                    case WidgetType.Test:
                        {
                            return Localize.Tests;
                        }
                    case WidgetType.Lesson:
                        {
                            return Localize.Lessons;
                        }
                    case WidgetType.Homework:
                        {
                            return Localize.Homeworks;
                        }
                    case WidgetType.Grade:
                        {
                            return Localize.Grades;
                        }
                }
            }

            // Ignored widgets, null or a non-widget value give an empty title.
            return string.Empty;
        }

        /// <summary>
        /// Conversion is one-way only, so a binding that writes back through this converter throws
        /// NotImplementedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
