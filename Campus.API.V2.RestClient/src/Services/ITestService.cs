using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Token;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Test Service
    /// </summary>
    [ServicePath("/api/v2/test")]
    public interface ITestService : IRestService
    {
        /// <summary>
        /// List tests based on test type
        /// </summary>
        /// <param name="testType">Type of test</param>
        [GetWith("/listTests")]
        Task<DefaultResponse<IEnumerable<DTOs.Schedule.TestData>>> ListTests([Format("d")] TestType testType);

        /// <summary>
        /// Get details of test
        /// </summary>
        /// <param name="testId">Test Id</param>
        [GetWith("/getTest")]
        Task<DefaultResponse<DTOs.Schedule.TestData>> Get(Guid testId);

        /// <summary>
        /// Submit test
        /// </summary>
        /// <param name="request">Submit test request</param>
        [PutWith("/submitTest")]
        Task<DefaultResponse<SubmitTestResponse>> Submit(SubmitTestRequest request);

        /// <summary>
        /// Get test results
        /// </summary>
        /// <remarks>Student can get only personal report, but Teacher or Parent - all reports</remarks>
        /// <param name="appliedTestId">Applied Test Id</param>
        [GetWith("/getTestResults")]
        Task<DefaultResponse<DTOs.Schedule.AppliedTest>> GetTestResults(Guid appliedTestId);

        /// <summary>
        /// Get student test results
        /// </summary>
        /// <param name="testId">Test Id</param>
        [GetWith("/listTestResultsForSelf")]
        Task<DefaultResponse<IEnumerable<DTOs.Schedule.TestPastEvent>>> ListTestResultsForSelf(Guid? testId = default);
    }
}
