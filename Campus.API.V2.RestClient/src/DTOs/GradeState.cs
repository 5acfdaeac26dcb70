namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// Grade state
    /// </summary>
    public enum GradeState
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Unknown,
        /// <summary>
        /// Grade is proposed
        /// </summary>
        Proposed,
        /// <summary>
        /// Grade is published
        /// </summary>
        Published
    }
}
