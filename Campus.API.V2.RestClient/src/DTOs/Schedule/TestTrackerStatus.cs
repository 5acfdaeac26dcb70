namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Test tracker status
    /// </summary>
    public enum TestTrackerStatus
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Unknown,

        /// <summary>
        /// Test passed successfully
        /// </summary>
        Success,

        /// <summary>
        /// Test failed
        /// </summary>
        Failed
    }
}
