/*
 * Wraps a duration as a total millisecond count in a value type.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    public struct Duration
    {
        public double TotalMilliseconds { get; set; }
    }
}
