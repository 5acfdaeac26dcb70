/*
 * Bounds a comparable value to a range, e.g. 15.Clamp(0, 10) gives 10.
 */
using System;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class GenericEx
    {
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable
        {
            // min is checked first, so if min exceeds max, a value below min returns min.
            if (value.CompareTo(min) < 0)
            {
                return min;
            }

            if (value.CompareTo(max) > 0)
            {
                return max;
            }

            return value;
        }
    }
}
