/*
 * Builds a ScheduleType from a lesson, test or homework subtype. The subtype's numeric value
 * becomes the first argument, and a switch picks the CommonScheduleType flags to go with it. The
 * three constructors differ only in their event flag and their table.
 */
namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public partial struct ScheduleType
    {
        // Common carries the event flag with the subtype's flags, the reverse of ScheduleTypeEx.To*Types.
        private ScheduleType(LessonType subType) : this((int)subType, CommonScheduleType.Lesson | subType switch
        {
            LessonType.Online => CommonScheduleType.Online,
            LessonType.Offline => CommonScheduleType.Offline,
            _ => CommonScheduleType.Undefined
        }) { }

        /// <summary>
        /// Tests have the most traits. LiveTest, Mock, OfflineSubmittable and OnlineHomeworklike
        /// each map to their own flag instead of Online or Offline, so TestType.Mock gives Test |
        /// Mock.
        /// </summary>
        private ScheduleType(TestType subType) : this((int)subType, CommonScheduleType.Test | subType switch
        {
            TestType.Online => CommonScheduleType.Online,
            TestType.Offline => CommonScheduleType.Offline,
            TestType.LiveTest => CommonScheduleType.Live,
            TestType.Mock => CommonScheduleType.Mock,
            TestType.OfflineSubmittable => CommonScheduleType.Submittable,
            TestType.OnlineHomeworklike => CommonScheduleType.Homeworklike,
            _ => CommonScheduleType.Undefined
        }) { }

        /// <summary>
        /// Extra homework keeps its Online or Offline flag and adds Extra, so ExtraOffline gives
        /// Homework | Offline | Extra. A subtype outside the switch gets Undefined beside Homework.
        /// </summary>
        private ScheduleType(HomeworkType subType) : this((int)subType, CommonScheduleType.Homework | subType switch
        {
            HomeworkType.Online => CommonScheduleType.Online,
            HomeworkType.Offline => CommonScheduleType.Offline,
            HomeworkType.ExtraOnline => CommonScheduleType.Online | CommonScheduleType.Extra,
            HomeworkType.ExtraOffline => CommonScheduleType.Offline | CommonScheduleType.Extra,
            _ => CommonScheduleType.Undefined
        }) { }
    }
}
