/*
 * Clamps nullable percentages to the range 0 through 100 and compares doubles within a 0.0001
 * tolerance.
 */
using System;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class FloatHelper
    {
        private const double Epsilon = 0.0001;

        public static float ValidatePercent(this float? val) => val is null || val < 0 ? 0 : val > 100 ? 100 : (float)val!;

        /// <summary>
        /// Tolerance is absolute, e.g. 1.00005 equals 1.0 but 1.0002 does not.
        /// </summary>
        public static bool Equal(this double val, double compare) => Math.Abs(val - compare) < Epsilon;
    }
}
