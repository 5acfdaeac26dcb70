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
    /// Group service
    /// </summary>
    [ServicePath("/api/v2/group")]
    public interface IGroupService : IRestService
    {
        /// <summary>
        /// Get groups list
        /// </summary>
        /// <param name="subjectId">Subject identifier</param>
        [GetWith("/listGroups")]
        Task<DefaultResponse<IEnumerable<GroupData>>> ListGroups(Guid? subjectId = default);


        /// <summary>
        /// Returns list of participants of the public groups
        /// </summary>
        /// <param name="groupIds"> Group Ids </param>
        [GetWith("/getParticipantsForGroups")]
        Task<DefaultResponse<IEnumerable<GroupParticipantsInfo>>> GetParticipants([Query(CollectionFormat.Multi)] IEnumerable<Guid> groupIds);
    }
}
