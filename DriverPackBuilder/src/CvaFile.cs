using System;
using System.IO;
using IXVEVO.Libraries.TextLog;
using IXVEVO.Manageability.Core.Cva;

namespace IXVEVO.Libraries.Cva
{
	/// <summary>
	/// The display values of one CVA file, read through CvaParser. A value the file lacks, or a
	/// file that cannot be read, gives an empty string; the failure is logged.
	/// </summary>
	public class CvaFile
	{
		private readonly CvaEntity m_Cva;

		public CvaFile(LogClass log, string strCvaFilename)
		{
			try
			{
				m_Cva = CvaParser.Parse(File.ReadAllLines(strCvaFilename));
			}
			catch (Exception ex)
			{
				log.LogException(string.Format("[CvaFile({0:s})] - {1:s}", strCvaFilename, ex.Message));
			}
		}

		public string Key_SoftwareTitle_US { get { return m_Cva?.SoftwareTitle?["US"] ?? ""; } }
		public string Key_General_Version { get { return m_Cva?.General?.Version ?? ""; } }
		public string Key_General_Category { get { return m_Cva?.General?.Category ?? ""; } }
		public string Key_General_Type { get { return m_Cva?.General?.Type ?? ""; } }
	}
}
