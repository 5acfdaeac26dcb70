/*
 * Shared values for the API path prefix, the bearer authorization header, and a seven-day span in
 * seconds (604800).
 */
using System;

namespace Campus.API.V2.RestClient
{
    internal static class Constants
    {
        internal const string DefaultVersionPrefix = "/api/v2";

        internal const string Authorization = "Authorization";
        internal const string AuthorizationScheme = "Bearer";

        internal static readonly int PriorExpirationInterval = (int)TimeSpan.FromDays(7).TotalSeconds;
    }
}
