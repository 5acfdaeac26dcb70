/*
 * Envelope for API replies: a nullable Ok flag and error details, with the generic form adding a
 * typed Data payload.
 */
namespace Campus.API.V2.RestClient.DTOs
{
    public class DefaultResponse
    {
        public bool? Ok { get; set; }

        public ErrorInfo Error { get; set; }
    }

    public class DefaultResponse<TData>: DefaultResponse
    {
        public TData Data { get; set; }
    }
}
