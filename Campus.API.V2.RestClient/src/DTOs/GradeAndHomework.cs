/*
 * Pairs a grade with the applied homework from the JSON "homework" field, which also serves as its
 * PastEvent.
 */
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GradeAndHomework: GradeAndPastEvent
    {
        [JsonPropertyName("homework")]
        public AppliedHomework Homework { get; set; }

        public override PastEvent PastEvent => Homework;
    }
}
