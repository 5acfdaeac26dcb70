/*
 * Checks a TokenInfo's type, validity and time state. State builds on IsValid, which builds on
 * IsOfType, and compares Expiration with the current UTC Unix time.
 */
using System;

using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.Token
{
    public static class TokenInfoEx
    {
        public static bool IsOfType(this TokenInfo tokenInfo, TokenType type)
        {
            // The requested type must contain the token's type as a flag, so a combined mask
            // accepts a token of any of its member types.
            return !tokenInfo.IsDefault() && type.HasFlag(tokenInfo.Type);
        }

        public static bool IsValid(this TokenInfo tokenInfo, TokenType type = TokenType.None)
        {
            return (!type.IsDefaultStruct() ? tokenInfo.IsOfType(type) : !tokenInfo.IsDefault()) && !string.IsNullOrEmpty(tokenInfo.Token);
        }

        public static TokenState State(this TokenInfo tokenInfo, TokenType type = TokenType.None)
        {
            if (tokenInfo.IsValid(type))
            {
                // E.g. with a PriorExpirationInterval of 300, now at 1000 and Expiration 1200:
                // 1200 is above 1000 but 900 is not, so the result is ReachingExpiration; an
                // Expiration of 1000 or less is Expired.
                if (tokenInfo.Expiration > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                {
                    if ((tokenInfo.Expiration - Constants.PriorExpirationInterval) > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                        return TokenState.Valid;

                    return TokenState.ReachingExpiration;
                }

                return TokenState.Expired;
            }

            return TokenState.Invalid;
        }
    }
}
