using System.IO;
using System.Text;
using IXVEVO.Manageability.Compression.Interfaces;

namespace IXVEVO.Manageability.Compression
{
    /// <summary>
    /// Opens a zip or cabinet archive held in a stream.
    /// </summary>
    public static class CompressionStream
    {
        /// <summary>
        /// Returns an unpacker for the archive that starts at the stream's position, or null when the
        /// stream holds no zip or cabinet; a seekable stream is then left where it was.
        /// </summary>
        public static ICompressionUnpackStream Unpack(Stream stream)
        {
            long start = stream.CanSeek ? stream.Position : 0;
            var header = new byte[4];
            int read = 0, n;
            while (read < header.Length && (n = stream.Read(header, read, header.Length - read)) > 0)
            {
                read += n;
            }

            if (stream.CanSeek)
            {
                stream.Position = start;
            }

            string signature = Encoding.ASCII.GetString(header, 0, read);
            if (signature == "PK\u0003\u0004" || signature == "PK\u0005\u0006")
            {
                return new ZipUnpackStream(stream);
            }

            return signature == "MSCF" ? CabUnpackStream.FromStream(stream) : null;
        }
    }
}
