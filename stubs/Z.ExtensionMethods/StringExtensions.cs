// Stand-in for the Z.ExtensionMethods library: string helpers the parts call (global namespace).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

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

    /// <summary>
    /// Compares two strings by their character codes (string.CompareOrdinal).
    /// </summary>
    public static int CompareOrdinal(this string strA, string strB)
    {
        return string.CompareOrdinal(strA, strB);
    }

    /// <summary>
    /// True when value occurs in the string under the given comparison.
    /// </summary>
    public static bool Contains(this string @this, string value, StringComparison comparisonType)
    {
        return @this.IndexOf(value, comparisonType) != -1;
    }

    /// <summary>
    /// Reads the string as XML of type T.
    /// </summary>
    public static T DeserializeXml<T>(this string @this)
    {
        var serializer = new XmlSerializer(typeof(T));
        using (var reader = new StringReader(@this))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    /// <summary>
    /// The first run of digits in the string as a number; FormatException when there is none.
    /// </summary>
    public static int ExtractInt32(this string @this)
    {
        string digits = new string(@this.SkipWhile(c => c < '0' || c > '9').TakeWhile(c => c >= '0' && c <= '9').ToArray());
        return int.Parse(digits);
    }

    /// <summary>
    /// string.Format with the string as the format.
    /// </summary>
    public static string Format(this string @this, params object[] args)
    {
        return string.Format(@this, args);
    }

    /// <summary>
    /// True for "" only (not for null).
    /// </summary>
    public static bool IsEmpty(this string @this)
    {
        return @this == string.Empty;
    }

    public static bool IsNotNullOrEmpty(this string @this)
    {
        return !string.IsNullOrEmpty(@this);
    }

    public static bool IsNullOrEmpty(this string @this)
    {
        return string.IsNullOrEmpty(@this);
    }

    /// <summary>
    /// True when every character is a digit 0-9; "" counts as numeric.
    /// </summary>
    public static bool IsNumeric(this string @this)
    {
        return @this.All(c => c >= '0' && c <= '9');
    }

    public static bool IsValidLong(this string @this)
    {
        return long.TryParse(@this, out _);
    }

    /// <summary>
    /// Splits at each occurrence of the separator text.
    /// </summary>
    public static string[] Split(this string @this, string separator, StringSplitOptions option = StringSplitOptions.None)
    {
        return @this.Split(new[] { separator }, option);
    }

    public static DirectoryInfo ToDirectoryInfo(this string @this)
    {
        return new DirectoryInfo(@this);
    }

    public static FileInfo ToFileInfo(this string @this)
    {
        return new FileInfo(@this);
    }

    /// <summary>
    /// True when the text contains at least one of the values (ordinal comparison).
    /// </summary>
    public static bool ContainsAny(this string @this, params string[] values)
    {
        return values.Any(v => @this.IndexOf(v, StringComparison.Ordinal) >= 0);
    }

    public static string FormatWith(this string @this, params object[] args)
    {
        return string.Format(@this, args);
    }

    /// <summary>
    /// The ASCII bytes of the text.
    /// </summary>
    public static byte[] ToByteArray(this string @this)
    {
        return Encoding.ASCII.GetBytes(@this);
    }
}
