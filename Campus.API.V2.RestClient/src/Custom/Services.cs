/*
 * Attributes for declaring Refit service interfaces. ServicePathAttribute on an interface gives
 * the path prefix that RestClientHandler adds to each request URI. The Get/Post/Put/PatchWith
 * attributes act as Refit HTTP method attributes, but their Method returns an
 * HttpMethodWithOptions that holds the token type and refresh flag. That object reaches the
 * handler as request.Method, where header setup reads it. Unless stated otherwise, these
 * attributes ask for a Role token without refresh.
 */
using System;
using System.Net.Http;

using Refit;

#nullable enable
namespace Campus.API.V2.RestClient.Custom
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class ServicePathAttribute : Attribute
    {
        public string Path { get; }

        public ServicePathAttribute(string path)
        {
            // Whitespace-only paths are rejected the same way as null ones, and all of them throw
            // ArgumentNullException.
            Path = !string.IsNullOrWhiteSpace(path) 
                ? path 
                : throw new ArgumentNullException(nameof(path));
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TokenTypeAttribute : Attribute
    {
        public TokenTypeAttribute(Token.TokenType type)
        {
            Type = type;
        }

        public const string TokenTypePropertyKey = "TokenType";

        public Token.TokenType Type { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TokenRefreshAttribute : Attribute
    {
        public TokenRefreshAttribute()
        {
        }

        public const string TokenRefreshPropertyKey = "TokenRefresh";
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public class AuthRefreshServiceAttribute : Attribute
    {
    }

    /// <summary>
    /// Carries the token options that its subclasses copy into every HttpMethod they return.
    /// </summary>
    public abstract class OptionsHttpMethodAttribute : HttpMethodAttribute
    {
        protected OptionsHttpMethodAttribute(string path, Token.TokenType tokenType, bool isTokenRefresh = false) : base(path)
        {
            TokenType = tokenType;
            IsTokenRefresh = isTokenRefresh;
        }

        public Token.TokenType TokenType { get; }

        public bool IsTokenRefresh { get; }
    }

    public class GetWithAttribute : OptionsHttpMethodAttribute
    {
        public GetWithAttribute(string path, Token.TokenType tokenType = Token.TokenType.Role, bool isTokenRefresh = false) : base(path, tokenType, isTokenRefresh)
        {
        }

        /// <summary>
        /// Each read builds a new HttpMethodWithOptions. It does not override equality, so it still
        /// compares equal to HttpMethod.Get by method name.
        /// </summary>
        public override HttpMethod Method => this.As(HttpMethod.Get);
    }

    public class PostWithAttribute : OptionsHttpMethodAttribute
    {
        public PostWithAttribute(string path, Token.TokenType tokenType = Token.TokenType.Role, bool isTokenRefresh = false) : base(path, tokenType, isTokenRefresh)
        {
        }

        public override HttpMethod Method => this.As(HttpMethod.Post);
    }

    public class PutWithAttribute : OptionsHttpMethodAttribute
    {
        public PutWithAttribute(string path, Token.TokenType tokenType = Token.TokenType.Role, bool isTokenRefresh = false) : base(path, tokenType, isTokenRefresh)
        {
        }

        public override HttpMethod Method => this.As(HttpMethod.Put);
    }

    public class PatchWithAttribute : OptionsHttpMethodAttribute
    {
        public PatchWithAttribute(string path, Token.TokenType tokenType = Token.TokenType.Role, bool isTokenRefresh = false) : base(path, tokenType, isTokenRefresh)
        {
        }

        public override HttpMethod Method => this.As(HttpMethod.Patch);
    }

    public static class HttpMethodEx
    {
        /// <summary>
        /// Keeps only the verb string of httpMethod and adds the attribute's token type and refresh
        /// flag.
        /// </summary>
        public static HttpMethodWithOptions As(this OptionsHttpMethodAttribute attribute, HttpMethod httpMethod)
        {
            return new HttpMethodWithOptions(httpMethod.Method, attribute.TokenType, attribute.IsTokenRefresh);
        }
    }

    /// <summary>
    /// An HttpMethod subclass, so it travels with the request unchanged until RestClientHandler
    /// tests for it with a type pattern.
    /// </summary>
    public class HttpMethodWithOptions : HttpMethod
    {
        public HttpMethodWithOptions(string method, Token.TokenType tokenType, bool isTokenRefresh) : base(method)
        {
            TokenType = tokenType;
            IsTokenRefresh = isTokenRefresh;
        }

        public Token.TokenType TokenType { get; }

        public bool IsTokenRefresh { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class FormatAttribute : Attribute
    {
        /// <summary>
        /// Only the format string given here applies to the query value (see UrlParameterFormatter).
        /// </summary>
        public FormatAttribute(string stringFormat) => StringFormat = stringFormat;

        public string StringFormat { get; }
    }
}
