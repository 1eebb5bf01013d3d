using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Models.PlatformListModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.Data.DAL.PlatformListDAL
{
    /// <summary>
    /// The platform list is the first row of the PlatformList table (Sql/Schema.sql), read on first
    /// use and served by FileInfoPlatformList's in-memory logic; Save writes it back to that row.
    /// </summary>
    internal partial class MsSqlPlatformList
    {
        private const string TABLE = "PlatformList";
        private PlatformListRoot _root;
        private FileInfoPlatformList _platformList;

        private FileInfoPlatformList PlatformList => _platformList ??= Load();

        public Platform GetPlatform(int productModelId) => PlatformList.GetPlatform(productModelId);

        public IEnumerable<Platform> GetPlatforms(Func<Platform, bool> predicate) => PlatformList.GetPlatforms(predicate);

        public IEnumerable<Platform> GetPlatforms(string systemId) => PlatformList.GetPlatforms(systemId);

        public IEnumerable<PlatformOs> GetPlatformOses(int productModelId) => PlatformList.GetPlatformOses(productModelId);

        public void Save()
        {
            // Reads the row first when nothing was read yet, so Save writes back to it.
            _ = PlatformList;
            SqlDocumentTable.Write(_sqlConnection.ConnectionString, TABLE, _root.Filename, _root.Serialize());
        }

        private FileInfoPlatformList Load()
        {
            var row = SqlDocumentTable.Read(_sqlConnection.ConnectionString, TABLE).FirstOrDefault();
            if (row.Key.IsNull())
            {
                throw new InvalidOperationException($"Table {TABLE} holds no platform list");
            }

            _root = row.Value.DeserializeXml<PlatformListRoot>();
            _root.Filename = row.Key;
            return new FileInfoPlatformList(_root, _logger);
        }
    }
}
