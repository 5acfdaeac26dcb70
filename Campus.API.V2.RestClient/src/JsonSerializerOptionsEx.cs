/*
 * Adds the client's converters for inferred object types, Unix-time dates and TimeSpan to a set of
 * JSON options.
 */
using System.Text.Json;
using Campus.API.V2.RestClient.Custom;

namespace Campus.API.V2.RestClient
{
    public static class JsonSerializerOptionsEx
    {
        public static void AddDefaultConverters(this JsonSerializerOptions options)
        {
            // System.Text.Json uses the first converter that can handle a type, so the order in
            // which converters are added decides which one wins.
            options.Converters.Add(new Refit.ObjectToInferredTypesConverter());
            options.Converters.Add(new UnixDateTimeOffsetConverter());
            options.Converters.Add(new UnixDateTimeConverter());
            options.Converters.Add(new TimeSpanConverter());
        }
    }
}
