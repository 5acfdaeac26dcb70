using System;
using System.Reflection;

using Refit;

namespace Campus.API.V2.RestClient.Custom
{
    public class UrlParameterFormatter : DefaultUrlParameterFormatter
    {
        /// <summary>
        /// Dates in URL parameters are sent as Unix milliseconds, the same way as in bodies.
        /// </summary>
        public override string Format(object parameterValue, ICustomAttributeProvider attributeProvider, Type type)
            => parameterValue switch
               {
                   DateTime dateTime => UnixDateTimeConverter.ToUnixTimeMs(dateTime).ToString(),
                   DateTimeOffset dateTimeOffset => dateTimeOffset.ToUnixTimeMilliseconds().ToString(),
                   _ => base.Format(parameterValue, attributeProvider, type)
               };
    }
}
