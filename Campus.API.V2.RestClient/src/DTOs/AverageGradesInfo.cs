/*
 * Holds an overall average grade, read from the JSON "avg" field, plus one average per event type.
 */
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    public class AverageGradesInfo : BaseModel
    {
        [JsonPropertyName("avg")]
        public double Grade { get; set; }

        public EventTypeGrade[] EventAverages { get; set; }
    }
}
