/*
 * Sends the organization listing through Refit. The one method passes empty argument and type
 * arrays to the request builder, calls the returned function with the stored client, and casts its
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
    partial class CampusAPIV2RestClientServicesIOrganizationService : Campus.API.V2.RestClient.Services.IOrganizationService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are stored as given, so a null client or builder fails only when
        /// GetOrganizations runs.
        /// </summary>
        public CampusAPIV2RestClientServicesIOrganizationService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Organization>>> GetOrganizations()
        {
            var arguments = new object[] {  };
            // The empty type array selects the parameterless GetOrganizations, so adding a
            // parameter to the interface would mean updating both arrays.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetOrganizations", new Type[] {  } );
            // No token is passed, so the caller cannot cancel this request.
            return (Task<DefaultResponse<IEnumerable<Organization>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
