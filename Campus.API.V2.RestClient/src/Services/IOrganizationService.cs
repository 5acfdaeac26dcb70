using System.Collections.Generic;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Token;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Organization service
    /// </summary>
    [ServicePath("/api/v2/organization")]
    public interface IOrganizationService : IRestService
    {
        /// <summary>
        /// Get organization list
        /// </summary>
        [GetWith("/listOrganizations", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<DefaultResponse<IEnumerable<Organization>>> GetOrganizations();
    }
}
