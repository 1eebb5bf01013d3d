/*
 * Keeps a SQL connection-string builder and a logger for a database-backed platform list, logging
 * once at construction. The builder object itself is stored, and nothing here opens a connection.
 */
using IXVEVO.Manageability.Data.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Data.SqlClient;

namespace IXVEVO.Manageability.Data.DAL.PlatformListDAL
{
    internal partial class MsSqlPlatformList : IPlatformListApi
    {
        private readonly ILogger _logger;
        private readonly SqlConnectionStringBuilder _sqlConnection;

        public MsSqlPlatformList(SqlConnectionStringBuilder sqlConnection, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;
            _logger.LogInformation("Creating sqlConnection");
            _sqlConnection = sqlConnection;
        }
    }
}
