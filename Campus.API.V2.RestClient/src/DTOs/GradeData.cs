/*
 * Holds one grade: its type, published flag, text grade, numeric Mark, comment, and the entity and
 * student ids it refers to.
 */
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GradeData : BaseModel
    {
        public GradeType Type { get; set; }

        public bool IsPublished { get; set; }

        public string Grade { get; set; }

        public double Mark { get; set; }

        public virtual string Comment { get; set; }

        public System.Guid EntityId { get; set; }

        public System.Guid StudentId { get; set; }

        /// <summary>
        /// Unknown and CommentOnly return Mark unchanged; every other type divides by 100, so a
        /// Mark of 85 gives 0.85.
        /// </summary>
        [JsonIgnore]
        public double Fraction =>
            Type switch
            {
                GradeType.Unknown     => Mark,
                GradeType.CommentOnly => Mark,
                _                     => Mark / 100
            };
    }
}
