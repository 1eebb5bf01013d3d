// Stand-in for the Z.ExtensionMethods library: Stream helpers the parts call (global namespace).
using System.IO;
using System.Text;

public static class StreamExtensions
{
    /// <summary>
    /// Reads the rest of the stream as text (UTF-8 unless told otherwise; a byte order mark wins)
    /// and closes it.
    /// </summary>
    public static string ReadToEnd(this Stream @this, Encoding encoding = null)
    {
        using (var reader = new StreamReader(@this, encoding ?? Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }
}
