/*
 * Sends grade queries through Refit. Each method boxes its arguments in declared order, looks up
 * the matching request function by name and parameter types, calls it with the shared client, and
 * casts the result to the declared task type. Three of the student methods share the same Guid,
 * Guid, CancellationToken signature and differ only by name, so the name string alone routes each
 * one.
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
    partial class CampusAPIV2RestClientServicesIGradeService : Campus.API.V2.RestClient.Services.IGradeService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// The client and the builder are stored without checks, and both are read on every call.
        /// </summary>
        public CampusAPIV2RestClientServicesIGradeService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<GradeData>> GetGrade(Guid entityId, Guid subjectId, Guid studentId)
        {
            // These are three values of the same type in declared order, so swapping entityId,
            // subjectId or studentId still compiles and matches the lookup but sends the wrong
            // ids.
            var arguments = new object[] { entityId, subjectId, studentId };
            // GetGrade takes no token, so the caller cannot cancel this request.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetGrade", new Type[] { typeof(Guid), typeof(Guid), typeof(Guid) } );
            return (Task<DefaultResponse<GradeData>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<GradeAndTest>>> GetStudentTestGrades(Guid studentId, Guid subjectId, CancellationToken ct)
        {
            // Here studentId comes before subjectId, the reverse of the order GetGrade uses for
            // these two ids.
            var arguments = new object[] { studentId, subjectId, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStudentTestGrades", new Type[] { typeof(Guid), typeof(Guid), typeof(CancellationToken) } );
            return (Task<DefaultResponse<IEnumerable<GradeAndTest>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<GradeAndHomework>>> GetStudentHomeworkGrades(Guid studentId, Guid subjectId, CancellationToken ct)
        {
            var arguments = new object[] { studentId, subjectId, ct };
            // The argument layout is the same as in the test and lesson variants, so only the name
            // string selects GetStudentHomeworkGrades.
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStudentHomeworkGrades", new Type[] { typeof(Guid), typeof(Guid), typeof(CancellationToken) } );
            return (Task<DefaultResponse<IEnumerable<GradeAndHomework>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<GradeAndLesson>>> GetStudentLessonGrades(Guid studentId, Guid subjectId, CancellationToken ct)
        {
            var arguments = new object[] { studentId, subjectId, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStudentLessonGrades", new Type[] { typeof(Guid), typeof(Guid), typeof(CancellationToken) } );
            return (Task<DefaultResponse<IEnumerable<GradeAndLesson>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<StudentGradesResponse>>> GetStudentGrades(GetStudentGradesRequest request, CancellationToken ct)
        {
            // The request object is passed as a single argument, and the builder, not this method,
            // decides how its fields map onto the HTTP request.
            var arguments = new object[] { request, ct };
            var func = requestBuilder.BuildRestResultFuncForMethod("GetStudentGrades", new Type[] { typeof(GetStudentGradesRequest), typeof(CancellationToken) } );
            return (Task<DefaultResponse<IEnumerable<StudentGradesResponse>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<AverageGradesInfo>>> ListStudentAvgGrades(CancellationToken cancellationToken)
        {
            var arguments = new object[] { cancellationToken };
            var func = requestBuilder.BuildRestResultFuncForMethod("ListStudentAvgGrades", new Type[] { typeof(CancellationToken) } );
            // The cast expects an enumerable of AverageGradesInfo, and any other result type
            // throws InvalidCastException.
            return (Task<DefaultResponse<IEnumerable<AverageGradesInfo>>>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
