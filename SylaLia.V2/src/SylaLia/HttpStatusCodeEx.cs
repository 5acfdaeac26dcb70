/*
 * Treats every status code from 200 to 299 as success.
 */
using System.Net;

namespace SylaLia
{
    public static class HttpStatusCodeEx
    {
        public static bool IsSuccessful(this HttpStatusCode code)
            => (int)code >= 200 && (int)code < 300;
    }
}
