/*
 * Sends the subject listing through Refit. The one method boxes its optional group id, looks up
 * the request function by name and parameter types, calls it with the stored client, and casts the
 * result to the declared task type.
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
    partial class CampusAPIV2RestClientServicesISubjectService : Campus.API.V2.RestClient.Services.ISubjectService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are stored without checks.
        /// </summary>
        public CampusAPIV2RestClientServicesISubjectService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<SubjectData>>> ListSubjects(Guid? groupId)
        {
            // A null groupId becomes a null element of the array rather than being dropped, so the
            // array always has one entry.
            var arguments = new object[] { groupId };
            // typeof(Guid?) must match the nullable parameter exactly, and typeof(Guid) would not
            // match.
            var func = requestBuilder.BuildRestResultFuncForMethod("ListSubjects", new Type[] { typeof(Guid?) } );
            // A result of any type other than the declared task throws InvalidCastException here.
            return (Task<DefaultResponse<IEnumerable<SubjectData>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
