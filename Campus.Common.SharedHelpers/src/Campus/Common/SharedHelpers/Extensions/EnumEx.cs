using System;
using System.Linq;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class EnumEx
    {
        /// <summary>
        /// The single-flag members of a flags value that are set in it, in declaration order; an
        /// empty value gives none.
        /// </summary>
        public static T[] Values<T>(this T flags) where T : struct, Enum
        {
            var bits = Convert.ToInt64(flags);
            return Enum.GetValues<T>().Where(x => Convert.ToInt64(x) is var v && v != 0 && (v & (v - 1)) == 0 && (bits & v) == v).ToArray();
        }
    }
}
