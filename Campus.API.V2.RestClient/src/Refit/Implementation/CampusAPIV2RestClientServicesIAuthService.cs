/*
 * Sends each authentication call through Refit. Every method boxes its arguments into an object
 * array, asks the request builder for the request function that matches the method name and
 * parameter types, calls it with the shared HttpClient, and casts the returned object to the
 * declared task type. The client and the builder are set once in the constructor and used by every
 * call.
 */
using System;
using System.Collections.Concurrent;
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
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static partial class Generated
    {

    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class CampusAPIV2RestClientServicesIAuthService : Campus.API.V2.RestClient.Services.IAuthService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are stored as given, with no null checks, so a null shows up only when
        /// a method is first called.
        /// </summary>
        public CampusAPIV2RestClientServicesIAuthService(HttpClient client, IRequestBuilder requestBuilder)
        {
            // Every request from this instance goes out through this client, so its base address
            // and handlers apply to all of them.
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<RequestedCodeModel>> RequestCode(string phone)
        {
            var arguments = new object[] { phone };
            // The name and the type array together select the interface method, so they must
            // follow its signature exactly or the lookup will not match.
            var func = requestBuilder.BuildRestResultFuncForMethod("RequestCode", new Type[] { typeof(string) } );
            // The function returns object, so this cast throws InvalidCastException if the result
            // is not the declared task type.
            return (Task<DefaultResponse<RequestedCodeModel>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<ExtendedTokenModel>> ValidateCode(string phone, string code)
        {
            // The argument order must follow the type array below: phone first, then code.
            var arguments = new object[] { phone, code };
            var func = requestBuilder.BuildRestResultFuncForMethod("ValidateCode", new Type[] { typeof(string), typeof(string) } );
            return (Task<DefaultResponse<ExtendedTokenModel>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<TokenModel>> GetRoleToken(Guid roleId, UserRoleType roleType, CancellationToken ct)
        {
            var arguments = new object[] { roleId, roleType, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetRoleToken", new Type[] { typeof(Guid), typeof(UserRoleType), typeof(CancellationToken) } );
            return (Task<DefaultResponse<TokenModel>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<TokenModel>> RefreshRoleToken()
        {
            // The empty arrays select the parameterless RefreshRoleToken, and with no token passed
            // the caller cannot cancel this request.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("RefreshRoleToken", new Type[] {  } );
            return (Task<DefaultResponse<TokenModel>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
