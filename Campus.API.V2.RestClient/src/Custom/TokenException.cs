/*
 * A Refit ApiException for token problems found before any response exists. Create fills in the
 * request and its method, and leaves the response parts empty: status 0, empty content and reason,
 * and no headers or settings. RestClientHandler throws it when the token's type does not match the
 * type that the method attribute asks for.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

using Refit;

namespace Campus.API.V2.RestClient.Custom
{
    public class TokenException : ApiException
    {
        internal TokenException(string exceptionMessage,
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
                   innerException)
        {
        }

        public static TokenException Create(string exceptionMessage, HttpRequestMessage request)
        {
            // Status code 0 is not a real HTTP status, so catch code can tell this failure apart
            // from server replies.
            return new(exceptionMessage, request, request.Method, string.Empty, 0, string.Empty, null, null);
        }
    }
}
