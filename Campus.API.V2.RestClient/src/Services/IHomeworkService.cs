using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Token;
using Refit;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Homework service
    /// </summary>
    [ServicePath("/api/v2/homework")]
    public interface IHomeworkService : IRestService
    {
        /// <summary>
        /// Get homework record
        /// </summary>
        /// <param name="id">Homework Id</param>
        [GetWith("/getHomework")]
        Task<DefaultResponse<HomeworkData>> Get(Guid id);

        /// <summary>
        /// Submit homework
        /// </summary>
        /// <param name="request">Submit homework request</param>
        [PutWith("/submitHomework")]
        Task<DefaultResponse<DTOs.Schedule.AppliedHomework>> Submit(SubmitHomeworkRequest request);

        /// <summary>
        /// Get all homework results
        /// </summary>
        /// <param name="id">Homework ID</param>
        [GetWith("/getAllAppliedHomeworks")]
        Task<DefaultResponse<IEnumerable<DTOs.Schedule.AppliedHomework>>> GetAppliedHomeworks([AliasAs("homeworkId")] Guid id);

        /// <summary>
        /// Get all child homeworks categorized by ParentHomeworkId
        /// </summary>
        /// <param name="parentHomeworkId">Parent homework Id</param>
        [GetWith("/getAllHomeworks")]
        Task<DefaultResponse<IEnumerable<HomeworkData>>> GetChildHomeworks([AliasAs("parentHomeworkId")] Guid parentHomeworkId);
    }
}
