/*
 * Declares the user endpoints under one service path; each method's attribute gives its relative
 * path, HTTP verb and the kinds of token it accepts. GetUser and GetUserRoles accept a pre-auth or
 * a role token. Every other method here accepts only a role token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Token;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Users service
    /// </summary>
    [ServicePath("/api/v2/users")]
    public interface IUsersService : IRestService
    {
        /// <summary>
        /// Current user, with a pre-auth or a role token
        /// </summary>
        [GetWith("/getUser", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<DefaultResponse<User>> GetUser(CancellationToken ct = default);

        /// <summary>
        /// Roles the current user may take
        /// </summary>
        [GetWith("/getUserRoles", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<DefaultResponse<AvailableRoles>> GetUserRoles(CancellationToken ct = default);

        /// <summary>
        /// Unlike GetUser, a pre-auth token alone is not accepted here.
        /// </summary>
        [GetWith("/getStudent", tokenType: TokenType.Role)]
        Task<DefaultResponse<Student>> GetStudent(CancellationToken ct = default);

        [GetWith("/getParent", tokenType: TokenType.Role)]
        Task<DefaultResponse<Parent>> GetParent(CancellationToken ct = default);

        /// <summary>
        /// Unlike most of its neighbours, this method takes no cancellation token, so a caller
        /// cannot cancel the request.
        /// </summary>
        [GetWith("/listTeachers", tokenType: TokenType.Role)]
        Task<DefaultResponse<IEnumerable<TeacherParticipantData>>> GetTeachers();

        /// <summary>
        /// Sets an uploaded file as the user's avatar
        /// </summary>
        [PutWith("/updateAvatar", tokenType: TokenType.Role)]
        Task<DefaultResponse<User>> UpdateAvatar(Guid fileId);

        /// <summary>
        /// The roleId argument picks whose avatar is fetched.
        /// </summary>
        [GetWith("/getAvatarByRoleId", tokenType: TokenType.Role)]
        Task<DefaultResponse<ExtendedFileInfo>> GetAvatarByRoleId(Guid roleId);

        /// <summary>
        /// The response has no payload, unlike UpdateAvatar's, which returns the User.
        /// </summary>
        [PutWith("/updateUser", tokenType: TokenType.Role)]
        Task<DefaultResponse> UpdateUser(UpdateUserRequest request);
    }
}
