/*
 * Reads reference images from a stream that is either an archive or a single raw XML document. The
 * constructor tries to open the stream as an archive. If that works, it extracts every file into a
 * new randomly named folder under the system temp path; otherwise it reads the stream as UTF-8 and
 * deserializes one image into memory. GetReferenceImages yields the in-memory image when there is
 * one, and otherwise deserializes each extracted .xml file lazily. Dispose closes the stream and
 * deletes the extraction folder, so archive images can only be enumerated before disposal.
 */
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IXVEVO.Manageability.Data.DAL.ReferenceImageDAL
{
    internal class FileStreamReferenceImage : IReferenceImageApi, IDisposable
    {
        #region Fields

        private readonly Stream _stream;
        private readonly DirectoryInfo _extractDirectory;
        /// <summary>
        /// Holds the single image parsed from a raw XML stream and stays empty for archives;
        /// GetReferenceImages uses that emptiness to pick the extracted-files branch.
        /// </summary>
        private readonly List<ReferenceImage> _referenceImage = new List<ReferenceImage>();
        private readonly ILogger _logger;

        #endregion Fields

        #region Constructors

        public FileStreamReferenceImage(Stream stream, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;

            _stream = stream ?? throw new ArgumentNullException(nameof(stream));

            // A null result sends the stream down the raw-XML branch; using accepts a null
            // resource and then disposes nothing.
            using (ICompressionUnpackStream archive = CompressionStream.Unpack(_stream))
            {
                if (archive.IsNotNull())
                {
                    _extractDirectory = Path.GetTempPath().ToDirectoryInfo().PathCombineDirectory(Path.GetRandomFileName());
                    _extractDirectory.EnsureDirectoryExists();

                    archive.ExtractFiles(_extractDirectory.FullName);
                }
                else // Attempt to read the stream as normal raw xml stream
                {
                    string xml = _stream.ReadToEnd(Encoding.UTF8);

                    // A null or empty read adds no image and raises no error.
                    if (xml.IsNotNullOrEmpty())
                    {
                        try
                        {
                            _referenceImage.Add(xml.DeserializeXml<ReferenceImage>());
                        }
                        catch (Exception xmlException)
                        {
                            _logger.LogError(xmlException, "Invalid XML format in file stream");
                            // Any deserialization failure is logged and rethrown as
                            // ReferenceImageFormatException, with the original exception as the
                            // inner exception.
                            throw new ReferenceImageFormatException("Invalid XML format in file stream", xmlException);
                        }
                    }
                }
            }
        }
        #endregion Constructors
        
        public IEnumerable<ReferenceImage> GetReferenceImages(Func<ReferenceImage, bool> predicate)
        {
            // Checked when called rather than when enumerated, because this method only wraps the
            // iterator in Where.
            if (predicate.IsNull())
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            return GetReferenceImages().Where(predicate);
        }

        public IEnumerable<ReferenceImage> GetReferenceImages()
        {
            if (_referenceImage.IsNotNullOrEmpty())
            {
                foreach (var image in _referenceImage)
                {
                    yield return image;
                }
            }
            else
            {
                // This is an iterator, so files are read only during enumeration and each
                // enumeration reads them again. A bad file throws ReferenceImageFormatException
                // after the earlier images have already been yielded.
                foreach (var file in _extractDirectory.EnumerateFiles("*.xml", SearchOption.AllDirectories))
                {
                    ReferenceImage image;
                    
                    try
                    {
                        image = file.ReadAllText().DeserializeXml<ReferenceImage>();
                    }
                    catch (Exception xmlException)
                    {
                        throw new ReferenceImageFormatException("Invalid XML format for " + file.FullName, xmlException);
                    }

                    yield return image;
                }
            }
        }

        public void Save(ReferenceImage referenceImage)
        {
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _extractDirectory?.Delete(true);
        }
    }
}
