// Stand-in for the Z.ExtensionMethods library: collection helpers the parts call (global namespace).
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
}
