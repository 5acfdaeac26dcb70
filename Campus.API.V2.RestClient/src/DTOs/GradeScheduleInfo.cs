/*
 * Grade entry tied to a schedule event. It holds nullable wire values for the grade, grade type
 * and grade state, plus text ratings. Each nullable value has a JSON-ignored companion that
 * converts it on read, so callers get a non-null value while only the nullable form is serialized.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Helpers;
using Campus.Common.SharedHelpers.Extensions;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GradeScheduleInfo
    {
        public ScheduleEventData? ScheduleInfo
        {
            get;
            set;
        }

        public float? GradeNullable
        {
            get;
            set;
        }
        /// <summary>
        /// Computed on every read by passing GradeNullable to ValidatePercent; nothing is cached.
        /// </summary>
        [JsonIgnore]
        public float Grade => GradeNullable.ValidatePercent();

        public GradeType? GradeTypeNullable
        {
            get;
            set;
        }
        /// <summary>
        /// Converted through ApiEnumsHelper.GradeTypeConv on each read; GradeState follows the same
        /// pattern with its own converter.
        /// </summary>
        [JsonIgnore]
        public GradeType GradeType => ApiEnumsHelper.GradeTypeConv(GradeTypeNullable);

        public GradeState? GradeStateNullable
        {
            get;
            set;
        }
        [JsonIgnore]
        public GradeState GradeState => ApiEnumsHelper.GradeStateConv(GradeStateNullable);

        public string? FinalGradeRating
        {
            get;
            set;
        }
        public string? SuggestedGrade
        {
            get;
            set;
        }
    };
}
