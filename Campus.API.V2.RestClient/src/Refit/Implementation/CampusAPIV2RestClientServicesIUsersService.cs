/*
 * Sends user-profile calls through Refit. Each method boxes its arguments, asks the request
 * builder for the request function that matches the method name and parameter types, calls it with
 * the shared client, and casts the returned object to the declared task type. GetUser,
 * GetUserRoles, GetStudent and GetParent share a signature of one CancellationToken, and
 * GetTeachers takes no parameters, so the name strings route them. UpdateUser casts to the
 * non-generic DefaultResponse because its signature declares no payload type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers;
using Refit;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;

#nullable enable
#pragma warning disable 1591

namespace Refit.Implementation
{
    internal static partial class Generated
    {

    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class CampusAPIV2RestClientServicesIUsersService : Campus.API.V2.RestClient.Services.IUsersService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are stored as given, and every method below reads them.
        /// </summary>
        public CampusAPIV2RestClientServicesIUsersService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<User>> GetUser(CancellationToken cancellationToken)
        {
            // The token is the only argument, and it lets the caller cancel the request.
            var arguments = new object[] { cancellationToken };
            // Four methods share this one-token type array, so a typo in the name string would
            // still compile but would not find its method.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetUser", new Type[] { typeof(CancellationToken) } );
            return (Task<DefaultResponse<User>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<AvailableRoles>> GetUserRoles(CancellationToken cancellationToken)
        {
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetUserRoles", new Type[] { typeof(CancellationToken) } );
            return (Task<DefaultResponse<AvailableRoles>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<Student>> GetStudent(CancellationToken cancellationToken)
        {
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStudent", new Type[] { typeof(CancellationToken) } );
            return (Task<DefaultResponse<Student>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<Parent>> GetParent(CancellationToken cancellationToken)
        {
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetParent", new Type[] { typeof(CancellationToken) } );
            return (Task<DefaultResponse<Parent>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<TeacherParticipantData>>> GetTeachers()
        {
            var arguments = new object[] {  };
            // The empty arrays select the parameterless GetTeachers, and no token is passed, so
            // the caller cannot cancel this request.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetTeachers", new Type[] {  } );
            return (Task<DefaultResponse<IEnumerable<TeacherParticipantData>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<User>> UpdateAvatar(Guid fileId)
        {
            // fileId is boxed as the only argument, and the cast below expects a User response.
            var arguments = new object[] { fileId };
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateAvatar", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<User>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<ExtendedFileInfo>> GetAvatarByRoleId(Guid roleId)
        {
            // roleId is a Guid like fileId above, so only the name string separates these two
            // single-Guid lookups.
            var arguments = new object[] { roleId };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAvatarByRoleId", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<ExtendedFileInfo>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse> UpdateUser(UpdateUserRequest request)
        {
            var arguments = new object[] { request };
            var func = requestBuilder.BuildRestResultFuncForMethod("UpdateUser", new Type[] { typeof(UpdateUserRequest) } );
            // The cast targets a Task of DefaultResponse with no type argument, and because Task
            // is not covariant, a task of a generic DefaultResponse would throw
            // InvalidCastException here.
            return (Task<DefaultResponse>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
