/*
 * Calendar view model with a nullable, settable selected date.
 */
using System;

namespace SylaLia.V2.ViewModels
{
    public interface ICalendarVm : IBaseVm
    {
        DateTime? SelectedDate { get; set; }
    }
}
