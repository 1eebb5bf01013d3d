// Stand-in for the Z.ExtensionMethods library: collection helpers the parts call (global namespace).
using System;
using System.Collections.Generic;
using System.Linq;

public static class CollectionExtensions
{
    /// <summary>
    /// True when the dictionary holds at least one of the given keys.
    /// </summary>
    public static bool ContainsAnyKey<TKey, TValue>(this IDictionary<TKey, TValue> @this, params TKey[] keys)
    {
        return keys.Any(@this.ContainsKey);
    }

    public static T Find<T>(this T[] @this, Predicate<T> match)
    {
        return Array.Find(@this, match);
    }

    public static bool IsEmpty<T>(this IEnumerable<T> @this)
    {
        return !@this.Any();
    }

    public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> @this)
    {
        return @this != null && @this.Any();
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> @this)
    {
        return @this == null || !@this.Any();
    }

    /// <summary>
    /// Joins the items' text with the separator.
    /// </summary>
    public static string StringJoin<T>(this IEnumerable<T> @this, string separator)
    {
        return string.Join(separator, @this);
    }

    public static void ForEach<T>(this IEnumerable<T> @this, Action<T> action)
    {
        foreach (var item in @this)
        {
            action(item);
        }
    }
}
