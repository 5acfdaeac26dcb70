/*
 * Renders a dictionary as text with one "key: value" line per entry, in the dictionary's
 * enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// Each entry ends with a newline, and Trim drops the last one. An empty dictionary gives
        /// an empty string, and null gives null.
        /// </summary>
        public static string? ToText<TKey, TValue>(this Dictionary<TKey, TValue>? dictionary) => dictionary is null
                                                                                                   ? null
                                                                                                   : string.Concat(dictionary.Select(a => $"{a.Key}: {a.Value}{Environment.NewLine}"))
                                                                                                           .Trim();
    }
}
