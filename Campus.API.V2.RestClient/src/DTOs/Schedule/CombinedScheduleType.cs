/*
 * Puts each schedule event kind in its own bit range: lessons use 0x100 and 0x200, test types are
 * shifted left 16 bits, and homework types 24 bits.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Types of combined schedule events 
    /// </summary>
    public enum CombinedScheduleType
    {
        //Lessons
        LessonOnline = 0x00000100,

        LessonOffline = 0x00000200,

        //Tests
        TestOnline = (int)TestType.Online << 16,

        /// <summary>
        /// Offline (2) shifted by 16 gives 0x20000, and Mock (6) gives 0x60000.
        /// </summary>
        TestOffline = (int)TestType.Offline << 16,

        TestLiveTest = (int)TestType.LiveTest << 16,
        
        TestMock = (int)TestType.Mock << 16,
        TestOfflineSubmittable = (int)TestType.OfflineSubmittable << 16,
        TestOnlineHomeworklike = (int)TestType.OnlineHomeworklike << 16,

        //Homeworks
        HomeworkOnline = (int)HomeworkType.Online << 24,
        HomeworkOffline = (int)HomeworkType.Offline << 24,
        HomeworkExtraOnline = (int)HomeworkType.ExtraOnline << 24,
        /// <summary>
        /// ExtraOffline (5) shifted by 24 gives 0x5000000, above every test value.
        /// </summary>
        HomeworkExtraOffline = (int)HomeworkType.ExtraOffline << 24
    }
}
