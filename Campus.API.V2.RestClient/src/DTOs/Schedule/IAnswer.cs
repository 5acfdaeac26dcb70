namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Interface for Test Answer 
    /// </summary>
    public interface IAnswer
    {
        /// <summary>
        /// Whether the answer is valid, if known
        /// </summary>
        bool? IsValid { get; }

        /// <summary>
        /// Answer value
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Array of applied formulas if question has formulas editor
        /// </summary>
        public string[] Formulas { get; }
    }
}
