/*
 * Extracts each entry of a zip archive under a target folder, creating folders as needed and
 * overwriting existing files. The archive is only read, and the caller keeps ownership of its
 * stream.
 */
using System.IO;
using System.IO.Compression;
using IXVEVO.Manageability.Compression.Interfaces;

namespace IXVEVO.Manageability.Compression
{
    /// <summary>
    /// A zip archive read through System.IO.Compression.
    /// </summary>
    public sealed class ZipUnpackStream : ICompressionUnpackStream
    {
        private readonly ZipArchive _archive;

        internal ZipUnpackStream(Stream stream)
        {
            // The true leaves the stream open when the archive is disposed.
            _archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
        }

        public void ExtractFiles(string directory)
        {
            foreach (ZipArchiveEntry entry in _archive.Entries)
            {
                string target = Path.Combine(directory, entry.FullName.Replace('\\', '/'));
                // An entry with an empty Name, such as "docs/", is a folder entry, so it only
                // creates the folder.
                if (entry.Name.Length == 0)
                {
                    Directory.CreateDirectory(target);
                    continue;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(target));
                entry.ExtractToFile(target, true);
            }
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }
}
