using System;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Token;
using Refit;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Authentication service
    /// </summary>
    [ServicePath("/api/v2/auth")]
    public interface IAuthService : IRestService
    {
        /// <summary>
        /// Get SMS code
        /// </summary>
        [PostWith("/requestCode", tokenType: TokenType.None)]
        Task<DefaultResponse<RequestedCodeModel>> RequestCode(string phone);

        /// <summary>
        /// Verify code
        /// </summary>
        [PostWith( "/validateCode", tokenType:TokenType.None)]
        Task<DefaultResponse<ExtendedTokenModel>> ValidateCode(string phone, string code);

        /// <summary>
        /// Get Role Model and refresh token for token replacing
        /// </summary>
        /// <param name="roleId">User role id</param>
        /// <param name="roleType">Role type</param>
        /// <param name="ct">Cancellation token</param>
        [PostWith( "/getRoleToken", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<DefaultResponse<TokenModel>> GetRoleToken(Guid roleId, [Format("d")][AliasAs("role")] UserRoleType roleType, CancellationToken ct);

        /// <summary>
        /// Refresh role token for token replacing
        /// </summary>
        [PostWith( "/refreshRoleToken", tokenType:TokenType.Role, isTokenRefresh:true)]
        Task<DefaultResponse<TokenModel>> RefreshRoleToken();
    }
}
