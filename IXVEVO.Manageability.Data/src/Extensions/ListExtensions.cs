using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.Data.Extensions;

/// <summary>
/// Compares and hashes the models' lists by their items, in order.
/// </summary>
internal static class ListExtensions
{
    /// <summary>
    /// True when both lists are the same instance or hold equal items in the same order. A null
    /// list equals only a null list.
    /// </summary>
    public static bool ItemsEqual<T>(this List<T> left, List<T> right, IEqualityComparer<T> comparer = null)
    {
        return ReferenceEquals(left, right) || (left != null && right != null && left.SequenceEqual(right, comparer));
    }

    /// <summary>
    /// Combines the items' hashes in order. A null list hashes to 0.
    /// </summary>
    public static int ItemsHash<T>(this List<T> list)
    {
        if (list == null)
        {
            return 0;
        }

        var hash = new HashCode();
        foreach (var item in list)
        {
            hash.Add(item);
        }

        return hash.ToHashCode();
    }
}
