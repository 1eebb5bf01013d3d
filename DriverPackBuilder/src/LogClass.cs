/*
 * Writes time-stamped lines, each tagged with a kind, to one log file; a lock lets threads share
 * it. LogOpen with a directory names a file from the base name and the current time and opens it
 * through the path overload, which first closes any open writer. It then deletes older logs of
 * that base name.
 */
using System;
using System.IO;
using System.Linq;

namespace IXVEVO.Libraries.TextLog
{
	/// <summary>
	/// Text log of one session. LogOpen(directory, baseName) starts a new file named
	/// baseName_yyyyMMdd_HHmmss_fff.log and deletes the oldest of that name beyond
	/// NumberOfLogsToKeep. Lines written while the log is closed are dropped.
	/// </summary>
	public class LogClass
	{
		private readonly object m_Lock = new object();
		private StreamWriter m_Writer;

		public int NumberOfLogsToKeep { get; set; }

		public string LogFilename { get; private set; }

		public void LogOpen(string strDirectory, string strBaseName)
		{
			Directory.CreateDirectory(strDirectory);
			LogOpen(Path.Combine(strDirectory, string.Format("{0:s}_{1:yyyyMMdd_HHmmss_fff}.log", strBaseName, DateTime.Now)), false);

			// The fixed-width time stamp makes descending ordinal order newest first. With
			// NumberOfLogsToKeep 3 and five files, indices 3 and 4 are deleted.
			string[] arrayLogs = Directory.GetFiles(strDirectory, strBaseName + "_*.log").OrderByDescending(f => f, StringComparer.Ordinal).ToArray();
			// Starting at no less than 1 keeps the file just opened, even when NumberOfLogsToKeep
			// is 0 or negative.
			for (int i = Math.Max(NumberOfLogsToKeep, 1); i < arrayLogs.Length; i++)
			{
				File.Delete(arrayLogs[i]);
			}
		}

		public void LogOpen(string strFilename, bool bAppend)
		{
			lock (m_Lock)
			{
				LogClose();
				// ReadWrite sharing lets the file be read while it is open, and AutoFlush writes
				// each line through to the file at once.
				m_Writer = new StreamWriter(new FileStream(strFilename, bAppend ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
				m_Writer.AutoFlush = true;
				LogFilename = strFilename;
			}
		}

		public void LogClose()
		{
			lock (m_Lock)
			{
				if (m_Writer != null)
				{
					m_Writer.Close();
					m_Writer = null;
				}
			}
		}

		public void LogRoutineIn(string strRoutine) { Write("IN", strRoutine); }
		public void LogRoutineOut(string strRoutine) { Write("OUT", strRoutine); }
		public void LogException(string strMessage) { Write("EXCEPTION", strMessage); }
		public void LogError(string strMessage) { Write("ERROR", strMessage); }
		public void LogStatus(string strMessage) { Write("STATUS", strMessage); }
		public void LogWarning(string strMessage) { Write("WARNING", strMessage); }
		public void LogIpSummary(string strMessage) { Write("SUMMARY", strMessage); }

		private void Write(string strKind, string strMessage)
		{
			lock (m_Lock)
			{
				if (m_Writer != null)
				{
					m_Writer.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1:s}] {2}", DateTime.Now, strKind, strMessage));
				}
			}
		}
	}
}
