namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public partial struct ScheduleType
    {
        private ScheduleType(LessonType subType) : this((int)subType, CommonScheduleType.Lesson) { }

        private ScheduleType(TestType subType) : this((int)subType, CommonScheduleType.Test) { }

        private ScheduleType(HomeworkType subType) : this((int)subType, CommonScheduleType.Homework) { }
    }
}
