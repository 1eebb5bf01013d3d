using System;

namespace IXVEVO.Manageability.Compression.Interfaces
{
    /// <summary>
    /// An archive opened for unpacking; disposing it releases the archive and any temporary copy.
    /// </summary>
    public interface ICompressionUnpackStream : IDisposable
    {
        /// <summary>
        /// Extracts every file of the archive into the folder, keeping the stored relative paths.
        /// </summary>
        void ExtractFiles(string directory);
    }
}
