// Stand-in for the Z.ExtensionMethods library: object helpers the parts call (global namespace).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

public static class ObjectExtensions
{
    public static bool IsNull<T>(this T @this) where T : class
    {
        return @this == null;
    }

    public static bool IsNotNull<T>(this T @this) where T : class
    {
        return @this != null;
    }

    /// <summary>
    /// Writes the object as XML whose declaration names UTF-8.
    /// </summary>
    public static string SerializeXml<T>(this T @this)
    {
        var serializer = new XmlSerializer(typeof(T));
        using (var writer = new Utf8StringWriter())
        {
            serializer.Serialize(writer, @this);
            return writer.ToString();
        }
    }

    /// <summary>
    /// Convert.ToBoolean: "true"/"false" in any case; null gives false.
    /// </summary>
    public static bool ToBoolean(this object @this)
    {
        return Convert.ToBoolean(@this, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The value as a Guid, or Guid.Empty when it is none.
    /// </summary>
    public static Guid ToGuidOrDefault(this object @this)
    {
        return Guid.TryParse(Convert.ToString(@this, CultureInfo.InvariantCulture), out Guid value) ? value : Guid.Empty;
    }

    /// <summary>
    /// The value as an int, or 0 when it cannot be read as one.
    /// </summary>
    public static int ToInt32OrDefault(this object @this)
    {
        try
        {
            return Convert.ToInt32(@this, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
        {
            return default;
        }
    }

    public static long ToLong(this object @this)
    {
        return Convert.ToInt64(@this, CultureInfo.InvariantCulture);
    }

    private sealed class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }

    /// <summary>
    /// True for DBNull.Value, the value of an empty data cell.
    /// </summary>
    public static bool IsDBNull(this object @this)
    {
        return Convert.IsDBNull(@this);
    }
}
