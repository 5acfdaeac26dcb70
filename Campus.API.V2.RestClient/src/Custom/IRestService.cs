using System.Net.Http;

namespace Campus.API.V2.RestClient.Custom
{
    /// <summary>
    /// Base of every Refit service interface: the client it sends through.
    /// </summary>
    public interface IRestService
    {
        HttpClient Client { get; }
    }
}
