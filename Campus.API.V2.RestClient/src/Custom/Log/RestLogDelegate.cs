/*
 * Formats HTTP requests and responses into multi-line log text and sends messages to
 * caller-supplied info or error actions. Each ConvertToString output starts with a request or
 * status line, then headers, content headers and, for text-like bodies, the body itself. Every
 * line carries the same path tag. A non-blank Authorization value is replaced before logging. Log
 * uses the error action only when both an exception and an error action are present.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.Custom.Log
{
    /// <inheritdoc />
    public class RestLogDelegate : IRestLogDelegate
    {
        /// <summary>
        /// Write log action
        /// </summary>
        public Action<string> WriteToLog { get; }

        /// <summary>
        /// Write error log action
        /// </summary>
        public Action<Exception, string> ErrorToLog { get; }

        /// <summary>
        /// These are substrings matched against the lowercased Content-Type, so "application/json;
        /// charset=utf-8" counts as text through "json" and "image/png" does not.
        /// </summary>
        private readonly string[] types =
        {
            "html", "text", "xml", "json", "txt", "x-www-form-urlencoded"
        };

        /// <summary>
        /// REST Logging delegate
        /// </summary>
        /// <param name="writeToLog">Info log action</param>
        /// <param name="errorToLog">Error log action</param>
        public RestLogDelegate(Action<string> writeToLog = null, Action<Exception,string> errorToLog = null)
        {
            // Either action may be null; Log then falls back or writes nothing.
            WriteToLog = writeToLog;
            ErrorToLog = errorToLog;
        }

        /// <inheritdoc />
        public async Task<string> ConvertToString(HttpRequestMessage request)
        {
            // If IsDefault reports the request as default, a fixed marker is returned instead of
            // formatting it.
            if (request.IsDefault())
            {
                return "HttpRequestMessage is default";
            }
               var strBuilder = new StringBuilder();
            // Every line carries this tag, such as "[/api/v2/test/getTest?testId=1-Request]", so
            // all lines of one call share a prefix.
            var msg = "[" + request.RequestUri.PathAndQuery + "-Request]";
            // The first line reads like "GET /path https/1.1": method, path, lowercase scheme and
            // HTTP version.
            strBuilder.AppendLine(string.Format("{0} {1} {2} {3}/{4}",
                msg,
                request.Method, request.RequestUri.PathAndQuery, request.RequestUri.Scheme, request.Version));

            strBuilder.AppendLine(msg + " Host: " + request.RequestUri.Scheme + "://" + request.RequestUri.Host);

            foreach (var header in request.Headers)
            {
                var value = string.Join(", ", header.Value);
                if (header.Key == "Authorization")
                {
                    // A non-blank Authorization value becomes a fixed placeholder, and a blank one
                    // is kept as it is.
                    value = string.IsNullOrWhiteSpace(value) ? value : "secret value";
                }

                strBuilder.AppendLine(msg + " " + header.Key + ": " + value);
            }

            

            // Content-Type and Content-Length sit on the content object, not on request.Headers,
            // so they are listed in a separate loop.
            if (request.Content is not null)
            {
                foreach (var header in request.Content.Headers)
                {
                    strBuilder.AppendLine(msg + " " + header.Key + ": " + string.Join(", ", header.Value));

                }
                strBuilder.AppendLine(msg + " Content:");
                // The body is read only for StringContent or a text-like Content-Type. Other
                // bodies leave just the "Content:" line.
                if (request.Content is StringContent || IsTextBasedContentType(request.Headers) || IsTextBasedContentType(request.Content.Headers))
                {
                    // ConfigureAwait(false) lets the continuation run off the caller's
                    // synchronization context.
                    var result = await request.Content.ReadAsStringAsync().ConfigureAwait(false);
                    strBuilder.AppendLine(msg + " " + result);
                }
            }

            return strBuilder.ToString();
        }

        /// <inheritdoc />
        public async Task<string> ConvertToString(HttpResponseMessage response)
        {
            if (response.IsDefault())
            {
                return "HttpResponseMessage is default";
            }
            var strBuilder = new StringBuilder();
            // The tag comes from the originating request, so RequestMessage must be set on the
            // response.
            var msg = "[" + response.RequestMessage.RequestUri.PathAndQuery + "-Response]";
            // This gives a status line like "[tag] HTTPS/1.1 200 OK", with the numeric status code
            // and the reason phrase.
            strBuilder.AppendLine(string.Format("{0} {1}/{2} {3} {4}",
                msg,
                response.RequestMessage.RequestUri.Scheme.ToUpper(), response.Version, (int)response.StatusCode, response.ReasonPhrase));

            foreach (var header in response.Headers)
            {
                strBuilder.AppendLine(msg + " " + header.Key + ": " + string.Join(", ", header.Value));
            }

            if (response.Content is not null)
            {
                foreach (var header in response.Content.Headers)
                {
                    strBuilder.AppendLine(msg + " " + header.Key + ": " + string.Join(", ", header.Value));

                }
                strBuilder.AppendLine(msg + " Content:");
                // The same text-body rule applies as for requests.
                if (response.Content is StringContent || IsTextBasedContentType(response.Headers) || IsTextBasedContentType(response.Content.Headers))
                {
                    var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    strBuilder.AppendLine(msg + " " + result);
                }
            }

            return strBuilder.ToString();
        }

        /// <inheritdoc />
        public void Log(string message, Exception ex = null)
        {
            // With an exception but no error action, only the message goes to WriteToLog and the
            // exception is dropped. With neither action set, nothing is written.
            if (ex != null && ErrorToLog != null)
            {
                ErrorToLog?.Invoke(ex, message);
            }
            else
            {
                WriteToLog?.Invoke(message);
            }
        }

        private bool IsTextBasedContentType(System.Net.Http.Headers.HttpHeaders headers)
        {
            // If there is no Content-Type header, the content is treated as not text.
            if (!headers.TryGetValues("Content-Type", out var values))
                return false;
            // All values are joined and lowercased, so matching against types ignores case.
            var header = string.Join(" ", values).ToLowerInvariant();
            return types.Any(t => header.Contains(t));
        }
    }
}
