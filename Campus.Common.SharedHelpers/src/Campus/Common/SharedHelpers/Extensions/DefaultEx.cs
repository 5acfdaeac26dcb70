/*
 * Predicates that decide whether a value counts as unset: null for references, the type's default
 * for structs, plus extra sentinel values for colors and dates.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class DefaultEx
    {
        public static bool IsDefault<T>(this T value) where T : class => value is null;

        public static bool IsNotDefault<T>(this T value) where T : class => !value.IsDefault();

        public static bool IsDefaultStruct<T>(this T value) where T : struct => value.Equals(default(T));

        public static bool IsDefaultColor(this Color color) => color.Equals(Color.Default)
                                                             || color.Equals(Color.Transparent)
                                                             || color.Equals(default(Color));

        /// <summary>
        /// A 1900-01-01 midnight value is treated as unset, in addition to DateTime's default.
        /// </summary>
        public static bool IsDefaultDateTime(this DateTime value) => value.IsDefaultStruct() || value.Equals(new DateTime(1900, 1, 1));
    }
}
