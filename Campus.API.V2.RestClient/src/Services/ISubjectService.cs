using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Token;



namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Subject service
    /// </summary>
    [ServicePath("/api/v2/subject")]
    public interface ISubjectService : IRestService
    {
        /// <summary>
        /// Get subjects list
        /// </summary>
        /// <param name="groupId">Group identifier</param>
        [GetWith("/listSubjects")]
        Task<DefaultResponse<IEnumerable<SubjectData>>> ListSubjects(Guid? groupId = default);
    }
}
