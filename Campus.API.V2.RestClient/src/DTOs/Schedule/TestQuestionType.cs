using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Type of test question
    /// </summary>
    public enum TestQuestionType
    {
        /// <summary>
        /// Unknown question type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Simple text question
        /// </summary>
        Text = 1,

        /// <summary>
        /// Image question
        /// </summary>
        Image = 2,

        /// <summary>
        /// Audio question
        /// </summary>
        Audio,

        /// <summary>
        /// Video question (saved in files)
        /// </summary>
        Video,
    }
}
