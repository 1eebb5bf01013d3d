/*
 * Keeps the SQL connection builder and a logger for the SQL Server model catalog backend, which
 * ModelCatalogDal creates when it is given a SqlConnectionStringBuilder.
 */
using System.Data.SqlClient;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmModelCatalog;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Data.DAL.SdmModelCatalogDAL
{
    internal partial class MsSqlModelCatalog : IModelCatalogApi
    {
        private SqlConnectionStringBuilder _sqlConnection;
        private readonly ILogger _logger;

        public MsSqlModelCatalog(SqlConnectionStringBuilder sqlConnection, ILogger logger = default)
        {
            // A missing logger becomes NullLogger.Instance, so later logging calls need no null
            // check.
            _logger = logger ?? NullLogger.Instance;

            // The caller's builder object is kept by reference, so later changes the caller makes
            // to it are seen here.
            _sqlConnection = sqlConnection;
        }
    }
}
