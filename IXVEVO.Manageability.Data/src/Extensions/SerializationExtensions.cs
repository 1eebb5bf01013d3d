using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Extensions;

public static class SerializationExtensions
{
    /// <summary>
    /// Serializes to XML.
    /// </summary>
    /// <typeparam name="T">The type of the T.</typeparam>
    /// <param name="value">The value.</param>
    /// <param name="encoding">Encoding system.</param>
    /// <returns>The XML and encoding else null.</returns>
    public static string Serialize<T>(this T value, Encoding? encoding = null)
    {
        // Defaults to UTF-8. The same encoding is written into the XML declaration and used to
        // decode the bytes, so the two always agree.
        encoding ??= Encoding.UTF8;
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlWriterSettings
        {
            Encoding = encoding,
            Indent = true,
            OmitXmlDeclaration = false,
        };
        using var stream = new MemoryStream();
        // The writer is disposed before the stream is read so that all buffered output is flushed
        // into the stream.
        using (var xmlWriter = XmlWriter.Create(stream, settings))
        {
            serializer.Serialize(xmlWriter, value!);
        }

        // The writer puts the encoding's byte order mark first; it is no part of the text.
        return encoding.GetString(stream.ToArray()).TrimStart('\uFEFF');
    }
}
