/*
 * Authentication DTOs: a token string, a token plus the available roles, and the length of a
 * requested code.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    public class TokenModel
    {
        public string Token { get; set; }
    }

    public class ExtendedTokenModel: TokenModel
    {
        public AvailableRoles AvailableRoles { get; set; }
    }

    public class RequestedCodeModel
    {
        public int CodeLength { get; set; }
    }
}
