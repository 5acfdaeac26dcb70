namespace Campus.API.V2.RestClient.Token
{
    /// <summary>
    /// Ordered: the app compares states (a state above Unauthorized or Available is usable).
    /// </summary>
    public enum TokenState
    {
        Null,
        Invalid,
        Expired,
        Unauthorized,
        Available,
        ReachingExpiration,
        Valid
    }
}
