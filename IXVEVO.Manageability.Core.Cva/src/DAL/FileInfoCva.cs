/*
 * Loads INI-style lines from a file on disk for the IniFile base, throwing FileNotFoundException
 * with the full path when the file does not exist.
 */
using System.IO;
using IXVEVO.Common.Utilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Core.Cva.DAL {
	public class FileInfoCva : IniFile {
		private readonly ILogger _logger;

		public FileInfoCva(FileInfo content) : base(ReadAllLines(content)) {
		}

		private static string[] ReadAllLines(FileInfo content) {
			if (!content.Exists) {
				throw new FileNotFoundException("File not found", content.FullName);
			}

			return content.ReadAllLines();
		}
	}
}
