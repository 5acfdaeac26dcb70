/*
 * Immutable outcome of an API call, whose success and 401 flags are computed once in the
 * constructor from the error, the exception and the status code.
 */
using System;
using Campus.API.V2.RestClient.DTOs;
using System.Net;

namespace SylaLia.V2.Services
{
    public class ResponseInfo
    {
        public ResponseInfo(Uri uri = null, ErrorInfo error = null, Exception exception = null, HttpStatusCode? statusCode = null)
        {
            Uri = uri;
            Error = error;
            Exception = exception;
            StatusCode = statusCode;
            // A missing status code counts as success, so a result with only an exception is
            // unsuccessful but not unauthorized.
            IsSuccessful = Error == null && Exception == null &&  (statusCode == null || statusCode.Value.IsSuccessful());
            IsUnauthorized = !IsSuccessful && statusCode == HttpStatusCode.Unauthorized;
        }

        public ErrorInfo Error { get; }
        public Exception Exception { get; }
        public Uri Uri { get; }
        public HttpStatusCode? StatusCode { get; }
        public bool IsSuccessful { get; }
        public bool IsUnauthorized { get; }
    }

    public class ResponseInfo<T> : ResponseInfo
    {
        public ResponseInfo(T result = default, Uri uri = null, ErrorInfo error = null, Exception exception = null, HttpStatusCode? statusCode = null) 
            : base(uri, error, exception, statusCode)
        {
            // Result keeps its default value whenever a failure result is built without one.
            Result = result;
        }

        public T Result { get; }
    }
}
