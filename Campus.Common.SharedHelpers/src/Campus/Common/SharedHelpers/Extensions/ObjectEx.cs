/*
 * Returns obj itself when it is already a Type, otherwise its runtime type, or null for null.
 */
using System;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class ObjectEx
    {
        public static Type? GetTypeEx(this object? obj) => obj as Type ?? obj?.GetType();
    }
}
