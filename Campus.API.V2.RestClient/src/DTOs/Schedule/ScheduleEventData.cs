/*
 * Abstract base shared by lessons and homework. Subclasses supply the timing and the type, while
 * subject, group, teacher, details, grade type and location are common to both. Key returns Id, so
 * events compare by identifier through IItemModel.
 */
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public abstract class ScheduleEventData : BaseModel, IScheduleEvent, IClassroomEventInfo, IItemModel<Guid>
    {
        /// <summary>
        /// The four timing members are JSON-ignored here; each subclass derives them from its own
        /// serialized fields.
        /// </summary>
        [JsonIgnore]
        public abstract DateTimeOffset ScheduledAt
        {
            get;
        }
        [JsonIgnore]
        public abstract DateTimeOffset EndTime
        {
            get;
        }
        [JsonIgnore]
        public abstract TimeSpan? Duration
        {
            get;
        }
        [JsonIgnore]
        public abstract TimeSpan? ParticipateInterval
        {
            get;
        }
        /// <summary>
        /// Abstract with a setter so that each subclass can attach its own JSON name and converter.
        /// </summary>
        [JsonIgnore]
        public abstract ScheduleType Type
        {
            get;
            set;
        }

        public Guid SubjectId
        {
            get;
            set;
        }
        /// <summary>
        /// Ignored here; subclasses override TeacherId and Location and give them their own wire
        /// names, such as teacherId or createdByTeacherId.
        /// </summary>
        [JsonIgnore]
        public virtual Guid TeacherId
        {
            get;
            set;
        }
        public Guid GroupId
        {
            get;
            set;
        }
        public SubjectData? Subject
        {
            get;
            set;
        }
        public GroupData? Group
        {
            get;
            set;
        }
        public string? Details
        {
            get;
            set;
        }
        public GradeType GradeType
        {
            get;
            set;
        }
        [JsonIgnore]
        public virtual string? Location
        {
            get;
            set;
        }
        [JsonIgnore]
        public Guid Key => Id;
    }
}
