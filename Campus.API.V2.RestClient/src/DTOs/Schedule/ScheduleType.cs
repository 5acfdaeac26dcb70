/*
 * Value type that packs a schedule event's subtype together with its common category. The
 * constructor picks the event family from the common type and shifts the 8-bit subtype into that
 * family's byte of Combined. It also keeps the shift so that subType can unpack the value.
 * Conversions build a ScheduleType from a lesson, test or homework subtype and convert back,
 * throwing when the category does not match. From<T> routes a raw integer through the matching
 * conversion.
 */
using Campus.API.V2.RestClient.Custom;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public partial struct ScheduleType
    {
        public const int ScheduleTypeBitSize = 8;
        /// <summary>
        /// Keeps the low 8 bits, matching ScheduleTypeBitSize; for example, 300 &amp; 255 is 44.
        /// </summary>
        public const int ScheduleTypeMask = 255;

        /// <summary>
        /// Bit offset of this value's byte: the event family number times 8.
        /// </summary>
        private readonly int typeShift;

        private readonly int bitwiseType;

        public readonly ScheduleEventType ScheduleEventType;

        /// <summary>
        /// Shifts right and then masks, because &gt;&gt; binds tighter than &amp;; this undoes the
        /// packing done in the constructor.
        /// </summary>
        private int subType => bitwiseType >> typeShift & ScheduleTypeMask;

#pragma warning disable IDE0044
        private readonly CommonScheduleType common;
        public readonly CommonScheduleType Common => common;
        public readonly CombinedScheduleType Combined;
#pragma warning restore IDE0044

        /// <summary>
        /// HasFlag is true only if every bit of type is also set in Common.
        /// </summary>
        public bool Is(CommonScheduleType type) => Common.HasFlag(type);

        private ScheduleType(int subType, CommonScheduleType commonType)
        {
            // The event family is set first because the shift depends on it; if the family
            // converts to 2, typeShift is 16.
            typeShift = (int)(ScheduleEventType = commonType.ToScheduleEventType()) * ScheduleTypeBitSize;
            // Subtypes above 255 lose their upper bits here.
            bitwiseType = subType & ScheduleTypeMask;
            // The compound shift also writes the shifted value back to bitwiseType, and subType
            // relies on that. Example: subtype 3 with shift 16 yields 196608, and subType reads
            // back 3.
            Combined = (CombinedScheduleType)(bitwiseType <<= typeShift);
            common = commonType;
        }

        public static explicit operator ScheduleType(
            LessonType subType
            ) => new ScheduleType(subType);

        public static explicit operator ScheduleType(
            TestType subType
            ) => new ScheduleType(subType);

        public static explicit operator ScheduleType(
            HomeworkType subType
            ) => new ScheduleType(subType);

        public static implicit operator CommonScheduleType
        (
            ScheduleType scheduleType
        )
            => scheduleType.Common;

        public static implicit operator LessonType
        (ScheduleType scheduleType
        )
        {
            // Casting back requires the Lesson flag in Common; otherwise the subtype bits would be
            // read as another family. The test and homework casts follow the same pattern.
            if (!scheduleType.Common.HasFlag(CommonScheduleType.Lesson))
            {
                throw new InvalidCastException($"Trying to cast {nameof(LessonType)} from {scheduleType.Common}");
            }
            return (LessonType)scheduleType.subType;
        }

        public static implicit operator TestType
        (ScheduleType scheduleType
        )
        {
            if (!scheduleType.Common.HasFlag(CommonScheduleType.Test))
            {
                throw new InvalidCastException($"Trying to cast {nameof(TestType)} from {scheduleType.Common}");
            }
            return (TestType)scheduleType.subType;
        }

        public static implicit operator HomeworkType
        (ScheduleType scheduleType
        )
        {
            if (!scheduleType.Common.HasFlag(CommonScheduleType.Homework))
            {
                throw new InvalidCastException($"Trying to cast {nameof(HomeworkType)} from {scheduleType.Common}");
            }
            return (HomeworkType)scheduleType.subType;
        }

        /// <summary>
        /// Matches only the simple name of T, and any other type throws ArgumentException. For
        /// example, From&lt;TestType&gt;(2) casts 2 to TestType and then to ScheduleType.
        /// </summary>
        public static ScheduleType From<T>(int subType) where T : struct => typeof(T).Name switch
        {
            nameof(LessonType) => (ScheduleType)(LessonType)subType,
            nameof(TestType) => (ScheduleType)(TestType)subType,
            nameof(HomeworkType) => (ScheduleType)(HomeworkType)subType,
            _ => throw new ArgumentException()
        };
    }
}
