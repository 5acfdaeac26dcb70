/*
 * Refit contract for the endpoints under /api/v2/files. Each call asks for a pre-auth plus role
 * token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Token;
using Refit;



namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// File Service
    /// </summary>
    [ServicePath("/api/v2/files")]
    public interface IFileService : IRestService
    {
        /// <summary>
        /// Sends the stream as a multipart form part named "file" and returns a list of file infos.
        /// </summary>
        [Multipart("----MyGreatBoundary")]//To avoid EmbeddedWriteTask error
        [PostWith("/uploadMultipartPhysical", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<DefaultResponse<IEnumerable<ExtendedFileInfo>>> Upload([AliasAs("file")] StreamPart file, CancellationToken ct);

        /// <summary>
        /// Posts StoredFileInfoData as the request body and returns a single file info.
        /// </summary>
        [PostWith("/uploadImage", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<DefaultResponse<ExtendedFileInfo>> Upload(StoredFileInfoData file, CancellationToken ct);

        /// <summary>
        /// Refit fills {id} from the parameter. The raw HttpResponseMessage is returned unwrapped,
        /// so the caller reads the body itself.
        /// </summary>
        [GetWith("/{id}", tokenType: TokenType.PreAuth | TokenType.Role)]
        Task<HttpResponseMessage> Get(Guid id, CancellationToken ct);
    }
}
