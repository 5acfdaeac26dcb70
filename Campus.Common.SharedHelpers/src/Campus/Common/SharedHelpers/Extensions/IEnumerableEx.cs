/*
 * Null-tolerant wrappers over LINQ: depending on the method, a null source gives false, true, null
 * or default instead of throwing. The Verify methods drop null items, apply an optional predicate,
 * remove duplicates with default equality and materialize the result once, so later reads do not
 * re-run the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class IEnumerableEx
    {
        /// <summary>
        /// The always-true predicate makes this the plain not-null-and-not-empty check.
        /// </summary>
        public static bool NotNullAndAny<T>(this IEnumerable<T>? source) => NotNullAndAny(source, _ => true);

        public static bool NotNullAndAny<T>(this IEnumerable<T>? source, Func<T, bool> anySelector) => source is object && source.Any(anySelector);

        public static bool NotNullAndAll<T>(this IEnumerable<T>? source, Func<T, bool> allSelector) => source is object && source.All(allSelector);

        /// <summary>
        /// Null counts as satisfying the predicate, and an empty source is also true, as with All.
        /// </summary>
        public static bool IsNullOrAll<T>(this IEnumerable<T>? source, Func<T, bool> optionalPredicate) => source is null || source.All(optionalPredicate);

        public static bool IsNullOrEmpty<T>(this IEnumerable<T>? source) => source is null || !source.Any();

        /// <summary>
        /// A null source returns null, while a source holding only nulls gives an empty collection.
        /// </summary>
        public static IReadOnlyCollection<T>? VerifyAndCollectToCollection<T>(this IEnumerable<T>? source) where T : class => source?.Where(s => !s.IsDefault()).Distinct().ToList().AsReadOnly();

        /// <summary>
        /// Same as above, plus the filter. With allowNull false a null source gives an empty
        /// collection instead of null.
        /// </summary>
        public static IReadOnlyCollection<T>? VerifyAndCollectToCollection<T>(this IEnumerable<T>? source, Func<T, bool> optionalPredicate, bool allowNull = true) where T : class
            => (source ?? (allowNull ? null : Enumerable.Empty<T>()))?.Where(s => !s.IsDefault() && (optionalPredicate?.Invoke(s) ?? true)).Distinct().ToList().AsReadOnly();

        /// <summary>
        /// A null predicate accepts every non-null item.
        /// </summary>
        public static T[]? VerifyAndCollectToArray<T>(this IEnumerable<T>? source, Predicate<T>? optionalPredicate = default) where T : class => source?.Where(i => !i.IsDefault() && (optionalPredicate?.Invoke(i) ?? true)).Distinct().ToArray();

        /// <summary>
        /// Only a null source is guarded. An empty source also gives default, so the two cases
        /// cannot be told apart.
        /// </summary>
        public static T? FirstSafe<T>(this IEnumerable<T>? source) => source is null
                                                                      ? default
                                                                      : source.FirstOrDefault();

        public static T? FirstSafe<T>(this IEnumerable<T>? source, Func<T, bool> predicate) => source is null
                                                                                               ? default
                                                                                               : source.FirstOrDefault(predicate);
    }
}
