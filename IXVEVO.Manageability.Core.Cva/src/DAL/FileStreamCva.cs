/*
 * Builds IniFile content from an already open stream, collecting each line until the reader
 * reaches the end.
 */
using System.Collections.Generic;
using System.IO;
using IXVEVO.Common.Utilities;
using Microsoft.Extensions.Logging;

namespace IXVEVO.Manageability.Core.Cva.DAL {
	public class FileStreamCva : IniFile {
		public FileStreamCva(FileStream content) : base(ReadAllLines(content)) {
		}

		private static string[] ReadAllLines(FileStream content) {
			var lines = new List<string>();
			// Disposing the reader also closes the caller's stream.
			using (var sr = new StreamReader(content)) {
				while (!sr.EndOfStream) {
					lines.Add(sr.ReadLine());
				}
			}
			return lines.ToArray();
		}
	}
}
