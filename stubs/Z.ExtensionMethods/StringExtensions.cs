// Stand-in for the Z.ExtensionMethods library: string helpers the parts call (global namespace).
using System;

public static class StringExtensions
{
    /// <summary>
    /// Compares two strings ignoring case (ordinal).
    /// </summary>
    public static bool EqualsIgnoreCase(this string @this, string value)
    {
        return string.Equals(@this, value, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The text before the first occurrence of value, or "" when value does not occur.
    /// </summary>
    public static string GetBefore(this string @this, string value)
    {
        int idx = @this.IndexOf(value, StringComparison.Ordinal);
        return idx < 0 ? string.Empty : @this.Substring(0, idx);
    }

    /// <summary>
    /// Removes every occurrence of each of the given values.
    /// </summary>
    public static string ReplaceByEmpty(this string @this, params string[] values)
    {
        foreach (string value in values)
        {
            @this = @this.Replace(value, string.Empty);
        }

        return @this;
    }
}
