/*
 * Captures the connection string of a SQL builder for a database-backed reference image source,
 * rejecting a null builder with ArgumentNullException. The string is taken as text at
 * construction, so later edits to the builder don't reach it; the logger defaults to NullLogger.
 */
using IXVEVO.Manageability.Data.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Data.SqlClient;

namespace IXVEVO.Manageability.Data.DAL.ReferenceImageDAL
{
    internal partial class MsSqlReferenceImage : IReferenceImageApi, IDisposable
    {
        private readonly string _connectionString;
        private readonly ILogger _logger;

        public MsSqlReferenceImage(SqlConnectionStringBuilder sqlConnectionString, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;

            if (sqlConnectionString.IsNull())
            {
                throw new ArgumentNullException(nameof(sqlConnectionString));
            }

            _connectionString = sqlConnectionString.ConnectionString;
        }
        
        public void Dispose()
        {
        }
    }
}
