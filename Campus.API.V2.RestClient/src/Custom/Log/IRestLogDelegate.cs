using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Campus.API.V2.RestClient.Custom.Log
{
    /// <summary>
    /// Interface REST logging delegate 
    /// </summary>
    public interface IRestLogDelegate
    {
        /// <summary>
        /// Method for converting request to string
        /// </summary>
        /// <param name="request">Http Request message</param>
        Task<string> ConvertToString(HttpRequestMessage request);
        /// <summary>
        /// Method for converting response to string
        /// </summary>
        /// <param name="response">Http response message</param>
        Task<string> ConvertToString(HttpResponseMessage response);

        /// <summary>
        /// To log message into file, console and etc..
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="ex">Exception if not null then Error action will be invoked</param>
        void Log(string message, Exception ex = null);
    }
}
