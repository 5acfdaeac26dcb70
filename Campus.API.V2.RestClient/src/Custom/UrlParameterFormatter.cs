/*
 * Turns Refit URL parameter values into strings. DateTime and DateTimeOffset become Unix
 * milliseconds, other IFormattable values use the first FormatAttribute on the parameter, and
 * anything else goes to Refit's default formatting.
 */
using System;
using System.Reflection;

using Refit;

namespace Campus.API.V2.RestClient.Custom
{
    /// <summary>
    /// Cases are tried in order, so a date parameter with a FormatAttribute is still sent as
    /// milliseconds.
    /// </summary>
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
                   IFormattable formattable when attributeProvider?.GetCustomAttributes(typeof(FormatAttribute), true) is [FormatAttribute format, ..] => formattable.ToString(format.StringFormat, null),
                   _ => base.Format(parameterValue, attributeProvider, type)
               };
    }
}
