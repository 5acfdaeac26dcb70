/*
 * Sends lesson calls through Refit. Each method packs its arguments into an object array, looks up
 * the request function by method name and parameter types, calls it with the shared client, and
 * casts the result to the declared task type. No method here accepts a CancellationToken.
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
    partial class CampusAPIV2RestClientServicesILessonService : Campus.API.V2.RestClient.Services.ILessonService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// The client and the builder are stored without null checks, so a null fails only when a
        /// method runs.
        /// </summary>
        public CampusAPIV2RestClientServicesILessonService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.LessonData>>> ListLessons()
        {
            // The empty argument and type arrays select the parameterless ListLessons.
            var arguments = new object[] {  };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListLessons", new Type[] {  } );
            return (Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.LessonData>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.LessonData>> Get(Guid lessonId)
        {
            var arguments = new object[] { lessonId };
            // Get and GetLessonResults each take a single Guid, so the name string decides which
            // request is built.
            var func = requestBuilder.BuildRestResultFuncForMethod("Get", new Type[] { typeof(Guid) } );
            // The cast targets a task of a single LessonData, and a result of any other type
            // throws InvalidCastException.
            return (Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.LessonData>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.StudentGradesOfLessonResponse>>> GetLessonResults(Guid lessonId)
        {
            var arguments = new object[] { lessonId };
            // The cast targets an enumerable of StudentGradesOfLessonResponse, unlike the single
            // item that Get returns.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetLessonResults", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.StudentGradesOfLessonResponse>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
