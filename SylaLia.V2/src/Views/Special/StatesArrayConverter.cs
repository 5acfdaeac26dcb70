/*
 * Converters that test whether a state value is in a set of states passed as the binding
 * parameter, plus one that tests schedule type flags. Each of the five empty subclasses binds T to
 * one concrete state type, giving a non-generic converter class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class SubmitAttachmentStateRangeConverter : StatesArrayConverter<SubmitAttachmentState>
    {

    }

    public class AttachmentStateRangeConverter : StatesArrayConverter<AttachmentState>
    {

    }

    public class ScheduleTimeStateRangeConverter : StatesArrayConverter<ScheduleTimeState>
    {

    }

    public class SubmitStateRangeConverter : StatesArrayConverter<SubmitState>
    {

    }

    public class LoadingStateRangeConverter : StatesArrayConverter<LoadingDataState>
    {
    }

    /// <summary>
    /// Returns true when the value is in the parameter collection, or, with Except set, when it is
    /// not: for a range {A, B}, value A gives true, or false with Except. A value that is not a T,
    /// or a parameter that is not an ICollection&lt;T&gt;, yields an empty string.
    /// </summary>
    public class StatesArrayConverter<T> : IValueConverter
    {
        public bool Except { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is T state)
            {
            }
            else
            {
                return string.Empty;
            }

            if (!(parameter is ICollection<T> range))
            {
                return string.Empty;
            }

            return Except ? !range.Any(i => i.Equals(state)) : range.Contains(state);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ScheduleTypeFlagConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Campus.API.V2.RestClient.DTOs.Schedule.CommonScheduleType state)
            {
                if (parameter is Campus.API.V2.RestClient.DTOs.Schedule.CommonScheduleType states)
                {
                }
                else
                {
                    return false;
                }

                // HasFlag is true only when every bit of the parameter is also set in the value,
                // so a parameter combining two flags needs both. Invert negates the result, and a
                // mismatched value or parameter gives false.
                return Invert ? !state.HasFlag(states) : state.HasFlag(states);
            }
            else
            {
                return false;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

}
