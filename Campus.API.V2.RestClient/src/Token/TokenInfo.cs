/*
 * Wraps a JWT string with its token type and its expiration in Unix seconds. Create parses the
 * token, takes the expiration from ValidTo or the "exp" claim and the type from the "tokenType"
 * claim, and returns null when either is missing or unrecognised or when parsing throws. The
 * implicit string conversion and ToString rely on the validity and state checks in TokenInfoEx.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.Custom;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.Token
{
    public class TokenInfo
    {
        private static readonly JwtSecurityTokenHandler jwtSecurityTokenHandler = new JwtSecurityTokenHandler();

        private const string expirationKey = "exp";
        private const string tokenTypeKey = "tokenType";

        private const string preAuthTokenTypeStr = "pre-auth";
        private const string roleTokenTypeStr = "role";

        /// <summary>
        /// Lets System.Text.Json fill the get-only properties by matching these parameter names to
        /// Token, Type and Expiration.
        /// </summary>
        [JsonConstructor]
        public TokenInfo(string token, TokenType type, long expiration)
        {
            Token = token;
            Type = type;
            Expiration = expiration;
        }

        public string Token { get; }

        public TokenType Type { get; }

        public long Expiration { get; }

        /// <summary>
        /// Expiration counts Unix seconds; the result is shifted to the machine's local offset.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset ExpiresAt => DateTimeOffset.FromUnixTimeSeconds(Expiration).ToLocalTime();

        /// <summary>
        /// Yields the raw token only when IsValid passes with no type restriction; otherwise it
        /// yields an empty string.
        /// </summary>
        public static implicit operator string(TokenInfo tokenInfo) => tokenInfo.IsValid() ? tokenInfo.Token : string.Empty;

        public static TokenInfo Create(string jwtToken)
        {
            TokenInfo tokenInfo = null;

            try
            {
                var securityToken = jwtSecurityTokenHandler.ReadJwtToken(jwtToken);

                long expiration = 0;

                // ValidTo comes back in UTC, so wrapping it in a DateTimeOffset gives the right
                // Unix seconds; when it reports as default, the "exp" claim is read instead, and
                // if that claim is missing Create fails.
                if (!securityToken.ValidTo.IsDefaultDateTime())
                {
                    expiration = new DateTimeOffset(securityToken.ValidTo).ToUnixTimeSeconds();
                }
                else
                {
                    if (!TryGetExpirationFromPayload(securityToken, ref expiration)) return null;
                }

                var tokenType = TokenType.None;

                // Both lookups must succeed before a TokenInfo is built; malformed input throws,
                // and the catch below logs the exception and returns null.
                if (!TryGetTokenTypeFromPayload(securityToken, ref tokenType)) return null;

                tokenInfo = new TokenInfo(jwtToken, tokenType, expiration);

                RestClientHandler.Logger?.Log($"Created {nameof(TokenInfo)} w/ type {tokenInfo.Type}, expiration {tokenInfo.ExpiresAt}");
            }
            catch (Exception exc)
            {
                RestClientHandler.Logger?.Log("Exception caught while creating TokenInfo", exc);
            }

            return tokenInfo;
        }

        private static bool TryGetExpirationFromPayload(JwtSecurityToken jwtSecurityToken, ref long expiration)
        {
            object pVal = null;

            // A missing Payload or claim yields false. The claim is turned into text and parsed,
            // so a numeric claim such as 3600 parses while a non-integer one fails.
            return jwtSecurityToken.Payload?.TryGetValue(expirationKey, out pVal) == true && long.TryParse(pVal.ToString(), out expiration);
        }

        private static bool TryGetTokenTypeFromPayload(JwtSecurityToken jwtSecurityToken, ref TokenType tokenType)
        {
            object pTypeValue = null;

            if (jwtSecurityToken.Payload?.TryGetValue(tokenTypeKey, out pTypeValue) != true) return false;

            // Only the exact strings "pre-auth" and "role" are recognised; anything else,
            // including a null claim value, maps to None, and the method returns false when
            // IsDefaultStruct reports the result as default.
            tokenType = pTypeValue?.ToString() switch
            {
                preAuthTokenTypeStr => TokenType.PreAuth,
                roleTokenTypeStr => TokenType.Role,
                // ReSharper disable once RedundantCaseLabel
                _ => TokenType.None
            };

            return !tokenType.IsDefaultStruct();
        }

        public override string ToString()
        {
            return $"{nameof(TokenInfo)} w/ type {Type.ToString()}, state {this.State().ToString()}, expiration {ExpiresAt}, value {Token}";
        }
    }
}
