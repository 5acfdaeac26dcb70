/*
 * Person's gender in API models, with Unknown as the zero default.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// Gender
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
