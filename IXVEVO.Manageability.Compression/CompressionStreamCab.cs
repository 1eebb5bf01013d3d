/*
 * Opens a cabinet file that is already on disk, in place, so disposing the unpacker leaves that
 * file where it is.
 */
using IXVEVO.Manageability.Compression.Interfaces;

namespace IXVEVO.Manageability.Compression
{
    /// <summary>
    /// Opens a cabinet file.
    /// </summary>
    public static class CompressionStreamCab
    {
        public static ICompressionUnpackStream Unpack(string path)
        {
            return new CabUnpackStream(path, false);
        }
    }
}
