// Stand-in for the Z.ExtensionMethods library: FileInfo helpers the parts call (global namespace).
using System.IO;

public static class FileInfoExtensions
{
    public static string[] ReadAllLines(this FileInfo @this)
    {
        return File.ReadAllLines(@this.FullName);
    }
}
