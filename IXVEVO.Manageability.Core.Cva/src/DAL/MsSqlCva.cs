/*
 * Builds IniFile content from what DoQuery returns for the given connection.
 */
using System.Data.SqlClient;
using IXVEVO.Common.Utilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Core.Cva.DAL {
	public partial class MsSqlCva : IniFile {
		private readonly ILogger _logger;
		private readonly SqlConnectionStringBuilder _sqlConnection;

		/// <summary>
		/// DoQuery runs in the base call before _logger is set, so it cannot log through it.
		/// </summary>
		public MsSqlCva(SqlConnectionStringBuilder connection, ILogger logger = null) : base(DoQuery(connection)) {
			_logger = logger ?? NullLogger.Instance;
		}
	}
}
