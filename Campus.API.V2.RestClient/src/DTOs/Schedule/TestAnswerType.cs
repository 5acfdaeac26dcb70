using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Test question answer type
    /// </summary>
    public enum TestAnswerType
    {
        /// <summary>
        /// Unknown answer type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Answer has single selection
        /// </summary>
        SingleSelect = 1,

        /// <summary>
        /// Answer has multiple selection
        /// </summary>
        MultipleSelect = 2,

        /// <summary>
        /// Answer has text type
        /// </summary>
        Text = 3,

        /// <summary>
        /// Answer has attachment type (e.g. file or image)
        /// </summary>
        Attachment = 4,

        /// <summary>
        /// Answer has audio message type
        /// </summary>
        Voice = 5,

        /// <summary>
        /// Answer has photo type (image)
        /// </summary>
        Photo = 6,

        /// <summary>
        /// Puzzle answer - old school puzzle is deprecated since API 2.11, deprecated since API 2.11 
        /// </summary>
        Puzzle = 7,

        /// <summary>
        /// Open code answer, taken with the camera
        /// </summary>
        OpenCodeQuestionTest = 8,
    }
}
