// Stand-in for the Z.ExtensionMethods library: FileInfo helpers the parts call (global namespace).
using System.IO;
using System.Text;

public static class FileInfoExtensions
{
    public static string[] ReadAllLines(this FileInfo @this)
    {
        return File.ReadAllLines(@this.FullName);
    }

    /// <summary>
    /// The file's full path with another extension.
    /// </summary>
    public static string ChangeExtension(this FileInfo @this, string extension)
    {
        return Path.ChangeExtension(@this.FullName, extension);
    }

    /// <summary>
    /// Reads the file as UTF-8 unless told otherwise (a byte order mark wins).
    /// </summary>
    public static string ReadAllText(this FileInfo @this, Encoding encoding = null)
    {
        return File.ReadAllText(@this.FullName, encoding ?? Encoding.UTF8);
    }

    /// <summary>
    /// Writes the text as UTF-8 without a byte order mark, replacing the file.
    /// </summary>
    public static void WriteAllText(this FileInfo @this, string contents)
    {
        File.WriteAllText(@this.FullName, contents);
    }

    public static string GetFileNameWithoutExtension(this FileInfo @this)
    {
        return Path.GetFileNameWithoutExtension(@this.FullName);
    }
}
