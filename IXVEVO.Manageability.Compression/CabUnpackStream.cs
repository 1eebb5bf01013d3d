using System.IO;
using IXVEVO.Manageability.Compression.Interfaces;
using Microsoft.Deployment.Compression.Cab;

namespace IXVEVO.Manageability.Compression
{
    /// <summary>
    /// A cabinet file unpacked through CabInfo; a cabinet read from a stream is first copied to a
    /// temporary file, which Dispose deletes.
    /// </summary>
    public sealed class CabUnpackStream : ICompressionUnpackStream
    {
        private readonly CabInfo _cab;
        private readonly bool _temporary;

        internal CabUnpackStream(string path, bool temporary)
        {
            _cab = new CabInfo(path);
            _temporary = temporary;
        }

        internal static CabUnpackStream FromStream(Stream stream)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cab");
            using (var file = File.Create(path))
            {
                stream.CopyTo(file);
            }

            return new CabUnpackStream(path, true);
        }

        public void ExtractFiles(string directory)
        {
            _cab.Unpack(directory);
        }

        public void Dispose()
        {
            if (_temporary)
            {
                File.Delete(_cab.FullName);
            }
        }
    }
}
