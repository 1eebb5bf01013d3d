/*
 * Public entry point for platform lists. Each constructor hands its source to Init, which chooses
 * a backend by the source's runtime type and stores it as InterfaceApi; every query and Save then
 * forwards to that backend unchanged. A FileInfo yields the file-based reader, which loads the
 * list at construction, a Stream yields the stream-backed source, and a SqlConnectionStringBuilder
 * yields the SQL-backed one. The logger given to a constructor is passed to the base constructor,
 * and Init hands Logger on to the backend.
 */
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.PlatformListModels;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace IXVEVO.Manageability.Data.DAL.PlatformListDAL
{
    public sealed class PlatformListDal : DataAccessBase<IPlatformListApi>, IPlatformListApi
    {
        public PlatformListDal(FileInfo file, ILogger logger = null) : base(logger)
        {
            Init(file);
        }

        public PlatformListDal(Stream stream, ILogger logger = null) : base(logger)
        {
            Init(stream);
        }

        public PlatformListDal(SqlConnectionStringBuilder sqlConnection, ILogger logger = null) : base(logger)
        {
            Init(sqlConnection);
        }

        public Platform GetPlatform(int productModelId)
        {
           return InterfaceApi.GetPlatform(productModelId);
        }

        public IEnumerable<Platform> GetPlatforms(Func<Platform, bool> predicate)
        {
            return InterfaceApi.GetPlatforms(predicate);
        }

        public IEnumerable<Platform> GetPlatforms(string systemId)
        {
            return InterfaceApi.GetPlatforms(systemId);
        }

        public IEnumerable<PlatformOs> GetPlatformOses(int productModelId)
        {
            return InterfaceApi.GetPlatformOses(productModelId);
        }

        public void Save()
        {
            InterfaceApi.Save();
        }

        /// <summary>
        /// Pattern matching on the runtime type means any Stream subclass, such as FileStream,
        /// takes the stream branch. args are not used here, and an unsupported type throws
        /// ArgumentException naming that type.
        /// </summary>
        protected override void Init(object transportType, params object[] args)
        {
            switch (transportType)
            {

                case FileInfo fileInfo:
                    InterfaceApi = new FileInfoPlatformList(fileInfo, Logger);
                    break;
                case Stream stream: 
                    InterfaceApi = new FileStreamPlatformList(stream, Logger);
                    break;
                case SqlConnectionStringBuilder sqlConnection:
                    InterfaceApi = new MsSqlPlatformList(sqlConnection, Logger);
                    break;
                default:
                    throw new ArgumentException($"Unsupported transport type: {transportType.GetType()}");
            }
        }
    }
}
