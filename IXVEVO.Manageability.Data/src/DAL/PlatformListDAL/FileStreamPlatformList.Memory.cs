using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Manageability.Data.Models.PlatformListModels;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXVEVO.Manageability.Data.DAL.PlatformListDAL
{
    /// <summary>
    /// The stream is written to a temporary "platformList" file named by its content (.zip, .cab
    /// or .xml) and served by FileInfoPlatformList, so a stream loads and saves as a file does. The
    /// temporary folder (the same path each time) lives only while a load or a save runs.
    /// </summary>
    internal partial class FileStreamPlatformList
    {
        private FileInfoPlatformList _platformList;
        private readonly string _workDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private string _workFile;

        private FileInfoPlatformList PlatformList => _platformList ??= InWorkFile(file => new FileInfoPlatformList(file, _logger));

        public Platform GetPlatform(int productModelId) => PlatformList.GetPlatform(productModelId);

        public IEnumerable<Platform> GetPlatforms(Func<Platform, bool> predicate) => PlatformList.GetPlatforms(predicate);

        public IEnumerable<Platform> GetPlatforms(string systemId) => PlatformList.GetPlatforms(systemId);

        public IEnumerable<PlatformOs> GetPlatformOses(int productModelId) => PlatformList.GetPlatformOses(productModelId);

        /// <summary>
        /// Saves the list in the form it was read and writes the result over the stream's content.
        /// </summary>
        public void Save()
        {
            var platformList = PlatformList;
            _stream.Position = 0;
            InWorkFile(file =>
            {
                platformList.Save();
                _stream.Position = 0;
                _stream.SetLength(0);
                using (var saved = file.OpenRead())
                {
                    saved.CopyTo(_stream);
                }

                _stream.Flush();
                return platformList;
            });
        }

        /// <summary>
        /// Copies the rest of the stream to the work file, runs the action on it and deletes the
        /// work folder.
        /// </summary>
        private FileInfoPlatformList InWorkFile(Func<FileInfo, FileInfoPlatformList> action)
        {
            var directory = _workDirectory.ToDirectoryInfo();
            directory.EnsureDirectoryExists();
            try
            {
                var file = directory.PathCombineFile("platformList");
                using (var copy = file.Create())
                {
                    _stream.CopyTo(copy);
                }

                if (_workFile.IsNull())
                {
                    using (var copy = file.OpenRead())
                    using (ICompressionUnpackStream archive = CompressionStream.Unpack(copy))
                    {
                        _workFile = "platformList" + (archive.IsNull() ? ".xml" : archive is ZipUnpackStream ? ".zip" : ".cab");
                    }
                }

                file.MoveTo(directory.PathCombineFile(_workFile).FullName);
                return action(file);
            }
            finally
            {
                directory.Delete(true);
            }
        }
    }
}
