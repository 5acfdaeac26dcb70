/*
 * Sends file-service calls through Refit in the same way: the arguments are boxed, the request
 * function is looked up by method name and parameter types, and its result is cast to the declared
 * task type. Two Upload overloads share one name, so only their type arrays keep them apart.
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
    partial class CampusAPIV2RestClientServicesIFileService : Campus.API.V2.RestClient.Services.IFileService, Campus.API.V2.RestClient.Custom.IRestService
    {

        private readonly IRequestBuilder requestBuilder;

        /// <summary>
        /// The client and the builder are stored as given, and every method below depends on both.
        /// </summary>
        public CampusAPIV2RestClientServicesIFileService(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            this.requestBuilder = requestBuilder;
        }

        /// <inheritdoc />
        public HttpClient Client { get; }

        /// <inheritdoc />
        public Task<DefaultResponse<IEnumerable<ExtendedFileInfo>>> Upload(StreamPart file, CancellationToken ct)
        {
            var arguments = new object[] { file, ct };
            // StreamPart in the type array selects the overload for stream content, which returns
            // a list of file records rather than a single one.
            var func = requestBuilder.BuildRestResultFuncForMethod("Upload", new Type[] { typeof(StreamPart), typeof(CancellationToken) } );
            return (Task<DefaultResponse<IEnumerable<ExtendedFileInfo>>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<DefaultResponse<ExtendedFileInfo>> Upload(StoredFileInfoData file, CancellationToken ct)
        {
            var arguments = new object[] { file, ct };
            // StoredFileInfoData here selects the other Upload, so swapping these arrays would
            // bind each call to the other method's request definition.
            var func = requestBuilder.BuildRestResultFuncForMethod("Upload", new Type[] { typeof(StoredFileInfoData), typeof(CancellationToken) } );
            return (Task<DefaultResponse<ExtendedFileInfo>>)func(Client, arguments)!;
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> Get(Guid id, CancellationToken ct)
        {
            var arguments = new object[] { id, ct };
            // The result is cast to a raw HttpResponseMessage, so the body is not deserialized
            // here and the caller reads the content itself.
            var func = requestBuilder.BuildRestResultFuncForMethod("Get", new Type[] { typeof(Guid), typeof(CancellationToken) } );
            return (Task<HttpResponseMessage>)func(Client, arguments)!;
        }
    }
    }
}
#pragma warning restore 1591
#nullable disable
