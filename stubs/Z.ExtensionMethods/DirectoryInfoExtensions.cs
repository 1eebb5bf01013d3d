// Stand-in for the Z.ExtensionMethods library: DirectoryInfo helpers the parts call (global namespace).
using System.IO;

public static class DirectoryInfoExtensions
{
    /// <summary>
    /// Creates the folder when it is missing.
    /// </summary>
    public static DirectoryInfo EnsureDirectoryExists(this DirectoryInfo @this)
    {
        return Directory.CreateDirectory(@this.FullName);
    }

    public static DirectoryInfo PathCombineDirectory(this DirectoryInfo @this, params string[] paths)
    {
        return new DirectoryInfo(Path.Combine(@this.FullName, Path.Combine(paths)));
    }

    public static FileInfo PathCombineFile(this DirectoryInfo @this, params string[] paths)
    {
        return new FileInfo(Path.Combine(@this.FullName, Path.Combine(paths)));
    }
}
