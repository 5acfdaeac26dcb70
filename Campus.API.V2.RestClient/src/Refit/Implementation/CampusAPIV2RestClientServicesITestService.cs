/*
 * Sends test calls through Refit. Each method boxes its arguments, asks the request builder for
 * the function that matches the method name and parameter types, calls it with the shared client,
 * and casts the result to the declared task type. Get and GetTestResults each take a single Guid,
 * so the name string is what separates them. None of these methods takes a CancellationToken.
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
    partial class CampusAPIV2RestClientServicesITestService : Campus.API.V2.RestClient.Services.ITestService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// The client and the builder are stored as given, and all five methods read them.
        /// </summary>
        public CampusAPIV2RestClientServicesITestService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.TestData>>> ListTests(Campus.API.V2.RestClient.DTOs.Schedule.TestType testType)
        {
            // The enum value is boxed, and its type must be the Schedule TestType so the lookup
            // matches the declared parameter.
            var arguments = new object[] { testType };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListTests", new Type[] { typeof(Campus.API.V2.RestClient.DTOs.Schedule.TestType) } );
            return (Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.TestData>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.TestData>> Get(Guid testId)
        {
            var arguments = new object[] { testId };
            var func = requestBuilder.BuildRestResultFuncForMethod("Get", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.TestData>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<SubmitTestResponse>> Submit(SubmitTestRequest request)
        {
            // The request object is a single argument, and the returned task carries a
            // SubmitTestResponse rather than an AppliedTest.
            var arguments = new object[] { request };
            var func = requestBuilder.BuildRestResultFuncForMethod("Submit", new Type[] { typeof(SubmitTestRequest) } );
            return (Task<DefaultResponse<SubmitTestResponse>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.AppliedTest>> GetTestResults(Guid appliedTestId)
        {
            var arguments = new object[] { appliedTestId };
            // The parameter is appliedTestId rather than a testId, but both are Guid, so passing
            // one for the other still compiles and matches the lookup.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetTestResults", new Type[] { typeof(Guid) } );
            return (Task<DefaultResponse<Campus.API.V2.RestClient.DTOs.Schedule.AppliedTest>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.TestPastEvent>>> ListTestResultsForSelf(Guid? testId)
        {
            // A null testId stays as a null array element, and typeof(Guid?) below keeps the
            // lookup matching either way.
            var arguments = new object[] { testId };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListTestResultsForSelf", new Type[] { typeof(Guid?) } );
            // The cast expects an enumerable of TestPastEvent, and any other result type throws
            // InvalidCastException.
            return (Task<DefaultResponse<IEnumerable<Campus.API.V2.RestClient.DTOs.Schedule.TestPastEvent>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
