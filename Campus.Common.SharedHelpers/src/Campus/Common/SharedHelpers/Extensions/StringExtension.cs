/*
 * String helpers for lenient integer parsing and for capitalizing the first character.
 */
namespace Campus.Common.SharedHelpers.Extensions
{
    public static class StringExtension
    {
        public static int TryParseToInt(this string str)
        {
            if (!string.IsNullOrWhiteSpace(str) && int.TryParse(str, out var result))
            {
                return result;
            }

            // -1 stands for null, blank or unparseable text, so it cannot be told apart from a
            // parsed "-1".
            return -1;
        }

        /// <summary>
        /// For example, "abc" gives "Abc"; null and empty strings come back unchanged.
        /// </summary>
        public static string? ToUpperFirstChar(this string? str) => str?.Length > 0 ? char.ToUpperInvariant(str[0]) + str.Substring(1) : str;
    }
}
