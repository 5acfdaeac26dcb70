/*
 * Sends group queries through Refit. Each method boxes its arguments, looks up the request
 * function by method name and parameter types, and casts the function's result to the declared
 * task type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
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
    partial class CampusAPIV2RestClientServicesIGroupService : Campus.API.V2.RestClient.Services.IGroupService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are stored as given, with no null checks.
        /// </summary>
        public CampusAPIV2RestClientServicesIGroupService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<GroupData>>> ListGroups(Guid? subjectId)
        {
            // A null subjectId is boxed as a null array element, and because the type array still
            // declares Guid? the lookup is unaffected.
            var arguments = new object[] { subjectId };
            // typeof(Guid?) must match the nullable parameter, and typeof(Guid) would not find
            // this method.
            var func = requestBuilder.BuildRestResultFuncForMethod("ListGroups", new Type[] { typeof(Guid?) } );
            return (Task<DefaultResponse<IEnumerable<GroupData>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<GroupParticipantsInfo>>> GetParticipants(IEnumerable<Guid> groupIds)
        {
            // The collection is passed as one element and is not spread, so the array always has
            // exactly one entry.
            var arguments = new object[] { groupIds };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetParticipants", new Type[] { typeof(IEnumerable<Guid>) } );
            // The function's object result is cast to the declared task type, and a mismatch
            // throws InvalidCastException.
            return (Task<DefaultResponse<IEnumerable<GroupParticipantsInfo>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
