/*
 * Sends homework calls through Refit. Each method boxes its arguments, asks the builder for the
 * request function that matches the method name and parameter types, and casts the returned object
 * to the declared task type. None of these methods takes a CancellationToken, so callers cannot
 * cancel these requests. The results use the Schedule DTO namespace, which is written out in full
 * in every signature and cast.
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
    partial class CampusAPIV2RestClientServicesIHomeworkService : Campus.API.V2.RestClient.Services.IHomeworkService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are kept as given, and every call reads them.
        /// </summary>
        public CampusAPIV2RestClientServicesIHomeworkService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.HomeworkData>> Get(Guid id)
        {
            var arguments = new object[] { id };
            // Get, GetAppliedHomeworks and GetChildHomeworks each take one Guid, so the name
            // string alone decides which request is built.
            var func = requestBuilder.BuildRestResultFuncForMethod("Get", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.HomeworkData>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.AppliedHomework>> Submit(SubmitHomeworkRequest request)
        {
            // The request object travels as one argument, and the builder decides how it is
            // serialized into the HTTP request.
            var arguments = new object[] { request };
            var func = requestBuilder.BuildRestResultFuncForMethod("Submit", new Type[] { typeof(SubmitHomeworkRequest) } );
            // This cast throws InvalidCastException if the function's result is not a task of an
            // AppliedHomework response.
            return (Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.AppliedHomework>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.AppliedHomework>>> GetAppliedHomeworks(Guid id)
        {
            var arguments = new object[] { id };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetAppliedHomeworks", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.AppliedHomework>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.HomeworkData>>> GetChildHomeworks(Guid parentHomeworkId)
        {
            // parentHomeworkId is the only argument, and the result is a list of HomeworkData
            // rather than the single item that Get returns.
            var arguments = new object[] { parentHomeworkId };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetChildHomeworks", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.HomeworkData>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
