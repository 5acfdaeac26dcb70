/*
 * Pairs a grade with an applied test from the JSON "appliedTest" field, which serves as its
 * PastEvent.
 */
using System;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GradeAndTest: GradeAndPastEvent, IItemModel<Guid>
    {
        [JsonPropertyName("appliedTest")]
        public AppliedTest Test { get; set; }

        public override PastEvent PastEvent => Test;

        /// <summary>
        /// Because the class lists IItemModel&lt;Guid&gt; again, interface calls map to this Key,
        /// which reads Test.Id; a GradeAndPastEvent reference still reaches the base Key.
        /// </summary>
        public Guid Key => Test.Id;
    }
}
