/*
 * Schedule filtering enums. FilterTimeState is a bit flag set, so Upcoming | Live equals 3.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.ViewModels
{
    public enum FilterPageMode
    {
        Home,
        List,
        Calendar
    }

    [Flags]
    public enum FilterTimeState
    {
        None = 0,
        Upcoming = 1 << 0,
        Live = 1 << 1,
        Past = 1 << 2
    }

    public enum AppliedState
    {
        Intact = 0,
        CheckedByTeacher = 2,
        MustReDo = 3
    }
}
