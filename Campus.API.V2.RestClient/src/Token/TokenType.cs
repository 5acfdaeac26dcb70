using System;

namespace Campus.API.V2.RestClient.Token
{
    /// <summary>
    /// Kind of token a request needs. Flags, so a method can accept several kinds (PreAuth | Role);
    /// None accepts no token, OAuthFree sends no Authorization header at all.
    /// </summary>
    [Flags]
    public enum TokenType
    {
        None = 0,
        PreAuth = 1,
        Role = 2,
        OAuthFree = 4
    }
}
