/*
 * Loads a platform list from a .zip, .cab or .xml file, or wraps one already in memory, answers
 * platform and OS lookups from it, and writes it back. The constructor picks the loader by
 * lowercased extension. A zip's platformList.xml entry is read in place, a cab is unpacked beside
 * itself and the extracted XML is read, and a plain XML file is read directly. Each loader records
 * in the list's Filename where its XML lives, and SaveCab relies on that path, which points at the
 * extracted XML rather than at the cab. Queries run over the loaded list and return lazily
 * evaluated sequences.
 */
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.PlatformListModels;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace IXVEVO.Manageability.Data.DAL.PlatformListDAL
{
    internal class FileInfoPlatformList : IPlatformListApi
    {
        #region Fields

        /// <summary>
        /// Source file whose extension decides how the list is read and saved; null when built from
        /// an in-memory list.
        /// </summary>
        private readonly FileInfo _fileInfo;
        /// <summary>
        /// Deserialized list that every query reads; set by the constructor's loader or passed in
        /// directly.
        /// </summary>
        private PlatformListRoot _platformList;
        private readonly ILogger _logger;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Rejects a null or missing file, logging the missing case before throwing
        /// ArgumentException, then loads by extension; lowercasing means "LIST.ZIP" takes the zip
        /// path.
        /// </summary>
        public FileInfoPlatformList(FileInfo file, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;
            _fileInfo = file ?? throw new ArgumentNullException(nameof(file));

            if (!_fileInfo.Exists)
            {
                _logger.LogError($"File {_fileInfo.FullName} does not exist");
                throw new ArgumentException($"File {_fileInfo.FullName} does not exist");
            }

            switch (file.Extension.ToLower())
            {
                case ".cab":
                case ".zip":
                    InitCompressedPlatformList();
                    break;
                case ".xml":
                    InitXmlPlatformList();
                    break;
            }
        }

        /// <summary>
        /// Serves a list already loaded elsewhere (a database row); Save is left to that source.
        /// </summary>
        public FileInfoPlatformList(PlatformListRoot platformList, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;
            _platformList = platformList ?? throw new ArgumentNullException(nameof(platformList));
        }

        #endregion Constructors

        #region Public API

        public Platform GetPlatform(int productModelId)
        {
            _logger.LogInformation("Getting Platform using productModelId: ", productModelId);

            // Returns the first platform having any product name whose Id, converted by
            // ToInt32OrDefault, equals productModelId; for example an Id of "1234" matches 1234.
            // Returns null when none does.
            return _platformList.Platforms.FirstOrDefault(platform => platform.ProductNames.Any(productName => productName.Id.ToInt32OrDefault() == productModelId));
        }

        public IEnumerable<Platform> GetPlatforms(Func<Platform, bool> predicate)
        {
            // Deferred: the predicate runs only when the result is enumerated, once per platform.
            return _platformList.Platforms.Where(predicate);
        }

        public IEnumerable<Platform> GetPlatforms(string systemId)
        {
            _logger.LogInformation("Getting Platform using systemId: ", systemId);

            // SystemId is matched through EqualsIgnoreCase, and every matching platform is
            // returned, not just the first.
            return _platformList.Platforms.Where(platform => platform.SystemId.EqualsIgnoreCase(systemId));
        }

        public IEnumerable<PlatformOs> GetPlatformOses(int productModelId)
        {
            _logger.LogInformation("Getting GetPlatformOses using systemId: ", productModelId);

            // Unlike GetPlatform, every platform matching the model id contributes, and their Oses
            // are flattened into one sequence, so two matching platforms with three OSes each
            // yield six entries.
            return _platformList.Platforms.Where(platform => platform.ProductNames.Any(pn => pn.Id.ToInt32OrDefault() == productModelId)).SelectMany(q => q.Oses);
        }

        /// <summary>
        /// Writes the list back in the form it was read from: the platformList.xml entry of a
        /// .zip, the XML extracted beside a .cab packed again into it, or the plain XML file.
        /// </summary>
        public void Save()
        {
            // The whole list is serialized before any file is touched, so a serialization error
            // leaves the source unchanged.
            string xml = _platformList.Serialize();
            switch (_fileInfo.Extension.ToLower())
            {
                case ".zip":
                    SaveZip(xml);
                    break;
                case ".cab":
                    SaveCab(xml);
                    break;
                default:
                    _fileInfo.WriteAllText(xml);
                    break;
            }
        }

        private void SaveZip(string xml)
        {
            using (var archive = ZipFile.Open(_fileInfo.FullName, ZipArchiveMode.Update))
            {
                // First, not FirstOrDefault: an archive with no entry whose name contains
                // platformList.xml (in any case) throws InvalidOperationException here, inside the
                // using, so the archive is still disposed.
                var entry = archive.Entries.First(q => q.FullName.Contains("platformList.xml", StringComparison.OrdinalIgnoreCase));
                string name = entry.FullName;
                // The old entry is deleted and a new one is created under the same full name,
                // keeping its folder path, so the new entry holds only the freshly written XML.
                entry.Delete();
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                {
                    writer.Write(xml);
                }
            }
        }

        private void SaveCab(string xml)
        {
            // ExtractCab set Filename to the XML extracted beside the cab, so the edited list is
            // written there first.
            var xmlFile = _platformList.Filename.ToFileInfo();
            xmlFile.WriteAllText(xml);
            // The cab is packed from a folder holding only that XML.
            var packDirectory = Path.GetTempPath().ToDirectoryInfo().PathCombineDirectory(Path.GetRandomFileName()).EnsureDirectoryExists();
            try
            {
                // The copy keeps the extracted file's name, which becomes the entry name inside
                // the cab; Pack's false argument leaves out subfolders.
                xmlFile.CopyTo(packDirectory.PathCombineFile(xmlFile.Name).FullName);
                new Microsoft.Deployment.Compression.Cab.CabInfo(_fileInfo.FullName).Pack(packDirectory.FullName, false, Microsoft.Deployment.Compression.CompressionLevel.Normal, null);
            }
            finally
            {
                // Runs even when packing fails, removing the temporary folder and its copy; the
                // XML beside the cab stays.
                packDirectory.Delete(true);
            }
        }

        private void ExtractCab()
        {
            // The target is the cab's own path with .xml in place of its extension, so list.cab
            // gives list.xml in the same folder. A leftover from an earlier run is deleted first,
            // so a stale file isn't read if the cab doesn't produce one.
            var extractFile = _fileInfo.ChangeExtension(".xml").ToFileInfo();

            if (extractFile.Exists)
            {
                extractFile.Delete();
            }

            var cabStream = CompressionStreamCab.Unpack(_fileInfo.FullName);

            cabStream.ExtractFiles(_fileInfo.Directory.FullName);

            // Refresh clears FileInfo's cached state so that Exists reflects the extraction just
            // done.
            extractFile.Refresh();

            if (extractFile.Exists)
            {
                _platformList = extractFile.ReadAllText().DeserializeXml<PlatformListRoot>();
                _platformList.Filename = extractFile.FullName;
            }
        }

        private void ExtractZip()
        {
            using (var archive = ZipFile.OpenRead(_fileInfo.FullName))
            {
                // Case-insensitive substring test: the first entry whose path contains
                // platformList.xml, at any folder depth, is used.
                var entry = archive.Entries.FirstOrDefault(q => q.FullName.Contains("platformList.xml", StringComparison.OrdinalIgnoreCase));

                if (entry.IsNotNull())
                {
                    _platformList = entry.Open().ReadToEnd().DeserializeXml<PlatformListRoot>();
                    // Filename is the zip itself, not the entry, because SaveZip rewrites the
                    // entry inside that archive.
                    _platformList.Filename = _fileInfo.FullName;
                }
            }
        }

        #endregion Public API

        private void InitCompressedPlatformList()
        {
            switch (_fileInfo.Extension.ToLower())
            {
                case ".zip":
                    ExtractZip();
                    break;
                case ".cab":
                    ExtractCab();
                    break;
            }
        }

        private void InitXmlPlatformList()
        {
            _platformList = _fileInfo.ReadAllText().DeserializeXml<PlatformListRoot>();
            _platformList.Filename = _fileInfo.FullName;
        }
    }
}
