/*
 * Loads reference images from XML files under one directory and writes them back. The constructor
 * fixes the directory, file pattern and search depth, and fails at once if the directory is
 * missing. Both query methods rescan the directory on each enumeration and turn every file into a
 * ReferenceImage through GetReferenceImage, which sets FileName to the file's full path. Save
 * writes to that FileName, so an image read here is saved over its own source file.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;

namespace IXVEVO.Manageability.Data.DAL.ReferenceImageDAL
{
    /// <summary>
    /// Reference Image files stored in the file system.
    /// </summary>
    internal class DirectorySearchReferenceImage : IReferenceImageApi, IDisposable
    {
        private readonly DirectoryInfo _directoryInfo;
        private readonly string _wildCard;
        private readonly SearchOption _searchOption;
        private readonly ILogger _logger;

        public DirectorySearchReferenceImage(DirectoryInfo directoryInfo, object wildCard, SearchOption option, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;

            _directoryInfo = directoryInfo ?? throw new ArgumentNullException(nameof(directoryInfo));
            // The pattern arrives as object, so anything that is not a string is rejected with
            // ArgumentNullException, not only null.
            _wildCard = wildCard as string ?? throw new ArgumentNullException(nameof(wildCard));
            _searchOption = option;
            if (_directoryInfo.Exists == false)
                throw new ArgumentException("Directory " + _directoryInfo.FullName + " does not exist");
        }

        public IEnumerable<ReferenceImage> GetReferenceImages() => _directoryInfo.EnumerateFiles(_wildCard, _searchOption).Select(GetReferenceImage);

        public IEnumerable<ReferenceImage> GetReferenceImages(Func<ReferenceImage, bool> predicate)
        {
            // Because this method uses yield return, this check and the directory scan run only
            // when enumeration starts, not at the call itself.
            if (predicate.IsNull())
                throw new ArgumentNullException(nameof(predicate));

            foreach (var file in _directoryInfo.EnumerateFiles(_wildCard, _searchOption))
            {
                var refImage = GetReferenceImage(file);
                if (predicate(refImage)) yield return refImage;
            }
        }

        public void Save(ReferenceImage referenceImage)
        {
            if (referenceImage.FileName.IsNullOrEmpty())
                throw new ArgumentNullException("FileName cannot be null");

            var serializer = new XmlSerializer(typeof(ReferenceImage));
            // Create makes a new file or truncates an existing one, so whatever was at FileName is
            // replaced.
            using (var fs = referenceImage.FileName.ToFileInfo().Create())
            {
                serializer.Serialize(fs, referenceImage);
            }
        }

        public static ReferenceImage GetReferenceImage(FileInfo fileInfo)
        {
            if (fileInfo.IsNull())
                throw new ArgumentNullException(nameof(fileInfo));

            if (fileInfo.Exists == false)
                throw new ArgumentException("Reference file " + fileInfo.FullName + " does not exist");

            var refImage = fileInfo.ReadAllText().DeserializeXml<ReferenceImage>();
            // Any FileName stored in the XML is replaced by the file's real path, which is where
            // Save will later write.
            refImage.FileName = fileInfo.FullName;
            return refImage;
        }

        public void Dispose()
        {
        }
    }
}
