/*
 * A Refit ApiException that also carries the server's ErrorInfo taken from the response body.
 * CreateAsync reads the body as text and builds the message from the status code and reason
 * phrase. It then tries to parse the text as a DefaultResponse using the shared JSON options, and
 * hands the text, the parsed error, the status and the headers to the base exception. A body that
 * cannot be read gives null content, and a body that is not valid JSON gives a placeholder
 * ErrorInfo.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

using Campus.API.V2.RestClient.DTOs;

using Refit;

namespace Campus.API.V2.RestClient.Custom
{
    public class RestException : ApiException
    {
        internal RestException(ErrorInfo? error,
                               string exceptionMessage,
                               HttpRequestMessage message,
                               HttpMethod httpMethod,
                               string? content,
                               HttpStatusCode statusCode,
                               string? reasonPhrase,
                               HttpResponseHeaders? headers,
                               RefitSettings? refitSettings,
                               Exception? innerException = null)
            : base(exceptionMessage,
                   message,
                   httpMethod,
                   content,
                   statusCode,
                   reasonPhrase,
                   headers,
                   refitSettings,
                   innerException) =>
            this.Error = error;

        /// <summary>
        /// Null when the body is empty or whitespace, or when the JSON holds no error. It is a
        /// placeholder with code 0 when the body is not valid JSON.
        /// </summary>
        public ErrorInfo? Error { get; }

        /// <summary>
        /// The response must have RequestMessage set, because its Method is read without a null
        /// check.
        /// </summary>
        public static async Task<RestException> CreateAsync(HttpResponseMessage response, RefitSettings? refitSettings, Exception? innerException = null)
        {
            var exceptionMessage = CreateMessage(response.StatusCode, response.ReasonPhrase);
            var content = await GetContent(response);

            var restException = new RestException(ReadContent(content),
                   exceptionMessage,
                   response.RequestMessage,
                   response.RequestMessage.Method,
                   content,
                   response.StatusCode,
                   response.ReasonPhrase,
                   response.Headers,
                   refitSettings,
                   innerException);
            return restException;
        }

        /// <summary>
        /// Any failure while reading the body is swallowed and turned into null, so building the
        /// exception never fails on the read.
        /// </summary>
        private static async Task<string> GetContent(HttpResponseMessage response)
        {
            if (response.Content == null)
            {
                return null;
            }

            try
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }

        private static ErrorInfo? ReadContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }

            try
            {
                // Valid JSON with no error object, or the literal "null", yields null here rather
                // than the placeholder.
                return JsonSerializer.Deserialize<DefaultResponse>(content, BaseServiceBuilder.JsonOptions)?.Error;
            }
            catch
            {
                // The placeholder, with the text of ErrorCodes.Unknown and CodeValue 0, tells an
                // unparseable body apart from a body that has no error.
                return new ErrorInfo { Message = $"{ErrorCodes.Unknown}", CodeValue = 0 };
            }
        }

        /// <summary>
        /// Example: status 404 with reason "Not Found" gives "Response status code does not
        /// indicate success: 404 (Not Found).".
        /// </summary>
        private static string CreateMessage(HttpStatusCode statusCode, string? reasonPhrase) =>
            $"Response status code does not indicate success: {(int)statusCode} ({reasonPhrase}).";
    }
}
