/*
 * Extension methods that take apart and rebuild CommonScheduleType codes, which pack an event kind
 * into the low four bits and subtype flags into the bits above them. They convert between
 * CommonScheduleEventType and ScheduleEventType, split or replace either part of a code, and
 * expand a code's flags into arrays of test, homework or lesson types.
 */
using System;
using System.Collections.Generic;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient
{
    public static class ScheduleTypeEx
    {
        /// <summary>
        /// The low four bits select the event kind, and the complement 0xFFFFFFF0 keeps everything
        /// above them; e.g. a code 0x0023 splits into event part 0x3 and subtype part 0x20.
        /// </summary>
        public const uint CommonScheduleEventTypeMask = 0x0000000F;
        public const uint CommonScheduleSubtypeMask = unchecked((uint)~CommonScheduleEventTypeMask);

        /// <summary>
        /// Subtype bits are masked off first, so they never affect the result; any low-bit value
        /// other than Lesson, Test or Homework gives Unknown.
        /// </summary>
        public static ScheduleEventType ToScheduleEventType(this CommonScheduleType type)
        {
            return (CommonScheduleEventType)((ushort)type & CommonScheduleEventTypeMask) switch
            {
                CommonScheduleEventType.Lesson => ScheduleEventType.Lesson,
                CommonScheduleEventType.Test => ScheduleEventType.Test,
                CommonScheduleEventType.Homework => ScheduleEventType.Homework,
                // ReSharper disable once RedundantCaseLabel
                _ => ScheduleEventType.Unknown
            };
        }

        public static CommonScheduleEventType Convert(this ScheduleEventType type)
        {
            return type switch
            {
                ScheduleEventType.Lesson => CommonScheduleEventType.Lesson,
                ScheduleEventType.Test => CommonScheduleEventType.Test,
                ScheduleEventType.Homework => CommonScheduleEventType.Homework,
                // ReSharper disable once RedundantCaseLabel
                _ => CommonScheduleEventType.Undefined
            };
        }

        public static CommonScheduleEventType ToEventType(this CommonScheduleType type) => (CommonScheduleEventType)((ushort)type & CommonScheduleEventTypeMask);

        public static CommonScheduleSubtype ToSubType(this CommonScheduleType type) => (CommonScheduleSubtype)((ushort)type & CommonScheduleSubtypeMask);

        /// <summary>
        /// eventType is ORed in without masking, so it must fit in the low four bits; e.g. 0x0023
        /// with event 0x1 becomes 0x0021.
        /// </summary>
        public static CommonScheduleType ReplaceEventType(this CommonScheduleType type, CommonScheduleEventType eventType)
            => (CommonScheduleType)(((ushort)type & CommonScheduleSubtypeMask) | (ushort)eventType);

        /// <summary>
        /// The subtype is ORed in unmasked, so its low four bits must be zero or they change the
        /// event part.
        /// </summary>
        public static CommonScheduleType ReplaceSubtype(this CommonScheduleType type, CommonScheduleSubtype subtype)
            => (CommonScheduleType)(((ushort)type & CommonScheduleEventTypeMask) | (ushort)subtype);

        /// <summary>
        /// Returns null when HasFlag(Test) fails; a Test code without subtype flags returns an
        /// empty array, and each set flag adds one TestType in the fixed order below.
        /// </summary>
        public static TestType[] ToTestTypes(this CommonScheduleType type)
        {
            if (!type.HasFlag(CommonScheduleType.Test)) return null;

            var tList = new List<TestType>();

            if (type.HasFlag(CommonScheduleType.Online)) tList.Add(TestType.Online);
            if (type.HasFlag(CommonScheduleType.Offline)) tList.Add(TestType.Offline);
            if (type.HasFlag(CommonScheduleType.Submittable)) tList.Add(TestType.OfflineSubmittable);
            if (type.HasFlag(CommonScheduleType.Live)) tList.Add(TestType.LiveTest);
            if (type.HasFlag(CommonScheduleType.Mock)) tList.Add(TestType.Mock);
            if (type.HasFlag(CommonScheduleType.Homeworklike)) tList.Add(TestType.OnlineHomeworklike);

            return tList.ToArray();
        }

        /// <summary>
        /// Extra adds nothing on its own: it only appends ExtraOnline after Online and ExtraOffline
        /// after Offline, so Homework|Online|Offline|Extra gives Online, ExtraOnline, Offline,
        /// ExtraOffline.
        /// </summary>
        public static HomeworkType[] ToHomeworkTypes(this CommonScheduleType type)
        {
            if (!type.HasFlag(CommonScheduleType.Homework)) return null;

            var hList = new List<HomeworkType>();

            if (type.HasFlag(CommonScheduleType.Online))
            {
                hList.Add(HomeworkType.Online);

                if (type.HasFlag(CommonScheduleType.Extra))
                {
                    hList.Add(HomeworkType.ExtraOnline);
                }
            }

            if (type.HasFlag(CommonScheduleType.Offline))
            {
                hList.Add(HomeworkType.Offline);

                if (type.HasFlag(CommonScheduleType.Extra))
                {
                    hList.Add(HomeworkType.ExtraOffline);
                }
            }

            return hList.ToArray();
        }

        /// <summary>
        /// A code without the Lesson flag returns null.
        /// </summary>
        public static LessonType[] ToLessonTypes(this CommonScheduleType type)
        {
            if (!type.HasFlag(CommonScheduleType.Lesson)) return null;

            // A Lesson code with neither Online nor Offline returns an empty array; both flags
            // give Online then Offline.
            var list = new List<LessonType>();

            if (type.HasFlag(CommonScheduleType.Online)) list.Add(LessonType.Online);
            if (type.HasFlag(CommonScheduleType.Offline)) list.Add(LessonType.Offline);

            return list.ToArray();
        }
    }
}
