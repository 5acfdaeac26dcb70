/*
 * Sends schedule queries through Refit. Each method boxes its arguments, looks up the request
 * function by method name and parameter types, and casts the returned object to the declared task
 * type. Both methods share the client and the builder set in the constructor.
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
    internal static partial class Generated
    {

    /// <inheritdoc />
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    partial class CampusAPIV2RestClientServicesIScheduleService : Campus.API.V2.RestClient.Services.IScheduleService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// Both dependencies are stored as given, with no null checks.
        /// </summary>
        public CampusAPIV2RestClientServicesIScheduleService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<ScheduleResponse>> GetSchedule(DateTime start, DateTime finish, CancellationToken ct)
        {
            // start and finish are both DateTime, so swapping them still matches the lookup but
            // sends a reversed range, and the order here must follow the parameter list.
            var arguments = new object[] { start, finish, ct };
            // Nothing here checks that start comes before finish; both values go to the request
            // builder as passed.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetSchedule", new Type[] { typeof(DateTime), typeof(DateTime), typeof(CancellationToken) } );
            return (Task<DefaultResponse<ScheduleResponse>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<ScheduleIntervalsResponse>> GetScheduleByLimit(ScheduleIntervalBoundaryRequest request)
        {
            // The boundary request object is sent as one argument, and no token is passed, so the
            // caller cannot cancel this call.
            var arguments = new object[] { request };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetScheduleByLimit", new Type[] { typeof(ScheduleIntervalBoundaryRequest) } );
            // The cast throws InvalidCastException if the result is not a task of a
            // ScheduleIntervalsResponse.
            return (Task<DefaultResponse<ScheduleIntervalsResponse>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
