using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using IXVEVO.Libraries.Cva;
using IXVEVO.Libraries.TextLog;
using IXVEVO.Manageability.Core.Cva;
using IXVEVO.Manageability.Core.DriverPack;

namespace IXVEVO.Libraries.DriverPackBuilder
{
	/// <summary>
	/// Analyzes an input directory of CVA files, copies the driver directories of the chosen ones
	/// into the driver pack directory (Level2), writes the pack's readme, content CSV, manifest and
	/// schema there, and zips it. Each job runs in its own BackgroundWorker; the form hooks their
	/// progress and completion events.
	/// </summary>
	public class DpbClass
	{
		public enum eOsBitness
		{
			eOB_Unknown, eOB_W732, eOB_W764, eOB_W832, eOB_W864, eOB_W8132, eOB_W8164, eOB_WT32, eOB_WT64,
			eOB_WT32_1507, eOB_WT64_1507, eOB_WT32_1511, eOB_WT64_1511, eOB_WT32_1607, eOB_WT64_1607,
			eOB_WT32_1703, eOB_WT64_1703, eOB_WT64_1709, eOB_WT64_1803, eOB_WT64_1809, eOB_WT64_1903,
			eOB_WT64_1909, eOB_WT64_2004, eOB_WTIOT32, eOB_WTIOT64, eOB_WTIOT64_1507, eOB_WTIOT64_1607,
			eOB_WTIOT64_1809, eOB_WE8_1I32, eOB_WE8_1I64, eOB_POSREADY732, eOB_POSREADY764
		}

		public class BuildRecord
		{
			public string Name { get; set; }
			public string Version { get; set; }
			public string Category { get; set; }
			public string Type { get; set; }
			public string DpbCompliant { get; set; }
			public string SoftPaqID { get; set; }
			public string CvaFilename { get; set; }
		}

		public class DriverPackRecord
		{
			public string CvaFilename { get; set; }
			public string DpbDirectory { get; set; }
			public string Message { get; set; }
		}

		public class SummaryRecord
		{
			public string Status { get; set; }
			public string Name { get; set; }
			public string Version { get; set; }
			public string Category { get; set; }
			public string Type { get; set; }
			public string SoftPaqID { get; set; }
			public string CvaFilename { get; set; }
			public string DpbDirectory { get; set; }
			public string Message { get; set; }
		}

		public BackgroundWorker backgroundWorker_Analyze = new BackgroundWorker();
		public BackgroundWorker backgroundWorker_Build = new BackgroundWorker();
		public BackgroundWorker backgroundWorker_Compress = new BackgroundWorker();

		public List<BuildRecord> ListCandidateSoftPaqs = new List<BuildRecord>();
		public List<BuildRecord> ListRejectedSoftPaqs = new List<BuildRecord>();
		public List<DriverPackRecord> ListDirectoriesInDriverPack = new List<DriverPackRecord>();
		public List<DriverPackRecord> ListDirectoriesNotInDriverPack = new List<DriverPackRecord>();
		public List<SummaryRecord> ListSuccessfulDirectories = new List<SummaryRecord>();
		public List<SummaryRecord> ListFailedDirectories = new List<SummaryRecord>();

		public string[] ArrayBuildColumnNames = { "Name", "Version", "Category", "Type", "DPB Compliant", "SoftPaq ID", "CVA File" };
		public bool[] ArrayBuildColumnRightJustify = { false, false, false, false, false, false, false };
		public string[] ArraySummaryColumnNames = { "Status", "Name", "Version", "Category", "Type", "SoftPaq ID", "CVA File", "DPB Directory", "Message" };
		public bool[] ArraySummaryColumnRightJustify = { false, false, false, false, false, false, false, false, false };

		public bool AnalyzeCancel { get; set; }
		public bool BuildCancel { get; set; }
		public bool CompressCancel { get; set; }

		public string Name { get; set; }
		public string Author { get; set; }
		public string InputDirectory { get; set; }
		public string BuildDirectory { get; set; }
		public string Level1 { get; set; }
		public string Level2 { get; set; }
		public eOsBitness OsBitness { get; set; }
		public string[] Extensions { get; set; }
		public List<string> ProductSupport { get; set; }
		public List<string> OSSupport { get; set; }
		public string AppendToReadme { get; set; }

		public string ReadMeFilename { get; private set; }
		public int SoftPaqsInDriverPack { get; private set; }
		public int SoftPaqsNotInDriverPack { get; private set; }

		private readonly LogClass m_Log;
		// One result per built CVA, in the form 003's readme, CSV and manifest writers read.
		private readonly List<AnalyzeResult> m_ListResults = new List<AnalyzeResult>();

		public DpbClass(LogClass log)
		{
			m_Log = log;
			backgroundWorker_Analyze.DoWork += backgroundWorker_Analyze_DoWork;
			backgroundWorker_Build.DoWork += backgroundWorker_Build_DoWork;
			backgroundWorker_Compress.DoWork += backgroundWorker_Compress_DoWork;
		}

		/// <summary>
		/// Characters Windows refuses in a file name become '_'. Spelled out because Mono's
		/// Path.GetInvalidFileNameChars lists only '/' and '\0'.
		/// </summary>
		public static string ReplaceInvalidCharacters(string strName)
		{
			return new string(strName.Select(c => c < ' ' || "\\/:*?\"<>|".IndexOf(c) >= 0 ? '_' : c).ToArray());
		}

		/// <summary>
		/// The CVA code of the OS, e.g. eOB_W764 gives W764 and eOB_WE8_1I64 gives WE8.1I64.
		/// </summary>
		private string OsCode
		{
			get { return OsBitness.ToString().Substring(4).Replace("WE8_1", "WE8.1"); }
		}

		/// <summary>
		/// Sets Result to an error message, "" when the analysis ran to its end or was cancelled.
		/// </summary>
		private void backgroundWorker_Analyze_DoWork(object sender, DoWorkEventArgs e)
		{
			string strRoutine = "DpbClass.Analyze()";
			m_Log.LogRoutineIn(strRoutine);
			e.Result = "";

			try
			{
				if (Directory.Exists(InputDirectory))
				{
					string[] arrayCva = Directory.GetFiles(InputDirectory, "*", SearchOption.AllDirectories)
						.Where(f => Path.GetExtension(f).Equals(".cva", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
					for (int i = 0; i < arrayCva.Length && !AnalyzeCancel; i++)
					{
						CvaFile cva = new CvaFile(m_Log, arrayCva[i]);
						bool bCompliant = ReadPackage(arrayCva[i]).Private?.IsDpbCompliant() == true;
						BuildRecord br = new BuildRecord();
						br.Name = cva.Key_SoftwareTitle_US;
						br.Version = cva.Key_General_Version;
						br.Category = cva.Key_General_Category;
						br.Type = cva.Key_General_Type;
						br.DpbCompliant = bCompliant ? "Yes" : "No";
						br.SoftPaqID = Path.GetFileNameWithoutExtension(arrayCva[i]);
						br.CvaFilename = arrayCva[i];
						(bCompliant ? ListCandidateSoftPaqs : ListRejectedSoftPaqs).Add(br);
						backgroundWorker_Analyze.ReportProgress((i + 1) * 100 / arrayCva.Length);
					}
				}
				else
				{
					e.Result = string.Format("Input directory [{0:s}] does not exist", InputDirectory);
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
				e.Result = ex.Message;
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Argument: the CVA files to build. Each one's INF directories for the OS, read from the
		/// .dpb beside it when there is one, are copied to Level2\&lt;SoftPaq ID&gt;\&lt;INF path&gt;
		/// (only files whose extension is in Extensions; none or "*" means all). Sets Result to an
		/// error message, "" on success.
		/// </summary>
		private void backgroundWorker_Build_DoWork(object sender, DoWorkEventArgs e)
		{
			string strRoutine = "DpbClass.Build()";
			m_Log.LogRoutineIn(strRoutine);
			string[] arrayCva = (string[])e.Argument;
			e.Result = "";
			m_ListResults.Clear();

			try
			{
				// A rebuild leaves nothing of the packages no longer chosen: the folder of each
				// analyzed package is removed first (only those, as Level2 can be typed in).
				foreach (BuildRecord br in ListCandidateSoftPaqs.Concat(ListRejectedSoftPaqs))
				{
					string strOld = Path.Combine(Level2, br.SoftPaqID);
					if (br.SoftPaqID.Length > 0 && Directory.Exists(strOld))
					{
						Directory.Delete(strOld, true);
					}
				}
				Directory.CreateDirectory(Level2);

				for (int i = 0; i < arrayCva.Length; i++)
				{
					if (BuildCancel)
					{
						e.Result = "Driver pack build cancelled by user";
						break;
					}

					string strSoftPaqID = Path.GetFileNameWithoutExtension(arrayCva[i]);
					string[] arrayInfPaths = GetInfPaths(ReadPackage(arrayCva[i]));
					List<string> listCopied = new List<string>();
					string strMessage = string.Format("No INF path for [{0:s}]", OsCode);
					foreach (string strInfPath in arrayInfPaths)
					{
						string strRelative = strInfPath.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
						string strSource = Path.Combine(Path.GetDirectoryName(arrayCva[i]), strRelative);
						DriverPackRecord dpr = new DriverPackRecord();
						dpr.CvaFilename = arrayCva[i];
						if (Directory.Exists(strSource))
						{
							dpr.DpbDirectory = Path.Combine(Path.Combine(Level2, strSoftPaqID), strRelative);
							dpr.Message = string.Format("{0:d} files copied", CopyDirectory(strSource, dpr.DpbDirectory));
							ListDirectoriesInDriverPack.Add(dpr);
							listCopied.Add(strSoftPaqID + "\\" + strInfPath.TrimStart('\\'));
						}
						else
						{
							dpr.DpbDirectory = strSource;
							dpr.Message = strMessage = string.Format("Directory [{0:s}] does not exist", strSource);
							ListDirectoriesNotInDriverPack.Add(dpr);
						}
					}
					if (arrayInfPaths.Length == 0)
					{
						DriverPackRecord dpr = new DriverPackRecord();
						dpr.CvaFilename = arrayCva[i];
						dpr.DpbDirectory = "";
						dpr.Message = strMessage;
						ListDirectoriesNotInDriverPack.Add(dpr);
					}

					m_ListResults.Add(NewAnalyzeResult(arrayCva[i], listCopied.ToArray(), strMessage));
					backgroundWorker_Build.ReportProgress((i + 1) * 100 / arrayCva.Length,
						new object[] { i + 1, arrayCva.Length, ListDirectoriesInDriverPack.Count });
				}

				SoftPaqsInDriverPack = m_ListResults.Count(r => r.Status == AnalyzeStatus.Ok);
				SoftPaqsNotInDriverPack = m_ListResults.Count - SoftPaqsInDriverPack;
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
				e.Result = ex.Message;
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Argument {destination zip, source directory}; Result {destination, source, error}, the
		/// error "" on success. A cancelled zip is deleted.
		/// </summary>
		private void backgroundWorker_Compress_DoWork(object sender, DoWorkEventArgs e)
		{
			string strRoutine = "DpbClass.Compress()";
			m_Log.LogRoutineIn(strRoutine);
			string[] items = (string[])e.Argument;
			string strError = "";

			try
			{
				string strSourceDir = Path.GetFullPath(items[1]).TrimEnd(Path.DirectorySeparatorChar);
				string[] arrayFiles = Directory.GetFiles(strSourceDir, "*", SearchOption.AllDirectories);
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(items[0])));
				using (ZipArchive zip = ZipFile.Open(items[0], ZipArchiveMode.Create))
				{
					for (int i = 0; i < arrayFiles.Length && !CompressCancel; i++)
					{
						string strEntry = arrayFiles[i].Substring(strSourceDir.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
						zip.CreateEntryFromFile(arrayFiles[i], strEntry, CompressionLevel.Optimal);
						if ((i + 1) * 100 / arrayFiles.Length != i * 100 / arrayFiles.Length)
						{
							backgroundWorker_Compress.ReportProgress((i + 1) * 100 / arrayFiles.Length, new object[] { i + 1, arrayFiles.Length });
						}
					}
				}
				if (CompressCancel)
				{
					File.Delete(items[0]);
					strError = "Driver pack compress cancelled by user";
				}
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
				strError = ex.Message;
			}

			e.Result = new string[] { items[0], items[1], strError };
			m_Log.LogRoutineOut(strRoutine);
		}

		public void LogAnalyzeSummary()
		{
			m_Log.LogStatus(string.Format("Analyze of [{0:s}] for [{1:s}]: [{2:d}] DPB-compliant, [{3:d}] not DPB-compliant",
				InputDirectory, OsCode, ListCandidateSoftPaqs.Count, ListRejectedSoftPaqs.Count));
			foreach (BuildRecord br in ListCandidateSoftPaqs.Concat(ListRejectedSoftPaqs))
			{
				m_Log.LogIpSummary(string.Format("[{0:s}] [{1:s}] DPB compliant: [{2:s}] [{3:s}]", br.SoftPaqID, br.Name, br.DpbCompliant, br.CvaFilename));
			}
		}

		public void LogBuildSummary()
		{
			m_Log.LogStatus(string.Format("Build of [{0:s}] into [{1:s}]: [{2:d}] SoftPaqs in the driver pack, [{3:d}] not",
				Name, Level2, SoftPaqsInDriverPack, SoftPaqsNotInDriverPack));
			foreach (DriverPackRecord dpr in ListDirectoriesInDriverPack)
			{
				m_Log.LogIpSummary(string.Format("In driver pack: [{0:s}] [{1:s}] {2:s}", dpr.CvaFilename, dpr.DpbDirectory, dpr.Message));
			}
			foreach (DriverPackRecord dpr in ListDirectoriesNotInDriverPack)
			{
				m_Log.LogIpSummary(string.Format("Not in driver pack: [{0:s}] [{1:s}] {2:s}", dpr.CvaFilename, dpr.DpbDirectory, dpr.Message));
			}
		}

		/// <summary>
		/// Level2\readme.txt; the supported products and operating systems and AppendToReadme, when
		/// a caller set them, follow 003's text.
		/// </summary>
		public void GenerateReadMeFile()
		{
			string strRoutine = "GenerateReadMeFile()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				ReadMeFilename = Path.Combine(Level2, Constants.ReadMeFileName);
				new DriverPackReadmeTxt(ReadMeFilename).WriteFile(Name, OsCode, InputDirectory, Level2, m_ListResults, ListDirectoriesNotInDriverPack.Count);

				List<string> listLines = new List<string>();
				if (ProductSupport != null && ProductSupport.Count > 0)
				{
					listLines.Add("Supported products: " + string.Join(", ", ProductSupport));
				}
				if (OSSupport != null && OSSupport.Count > 0)
				{
					listLines.Add("Supported operating systems: " + string.Join(", ", OSSupport));
				}
				if (!string.IsNullOrEmpty(AppendToReadme))
				{
					listLines.Add(AppendToReadme);
				}
				File.AppendAllLines(ReadMeFilename, listLines);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		public void GenerateCommaSeparatedValuesFile()
		{
			string strRoutine = "GenerateCommaSeparatedValuesFile()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				new DriverPackContentCsv(Path.Combine(Level2, Constants.ContentCsvFileName)).WriteFile(Name, OsCode, InputDirectory, Level2, m_ListResults);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		public void GenerateManifestXmlFile()
		{
			string strRoutine = "GenerateManifestXmlFile()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				new DriverPackManifestXml(Path.Combine(Level2, Constants.ManifestFileName)).WriteFile(Name, m_ListResults);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		public void GenerateManifestXsdFile()
		{
			string strRoutine = "GenerateManifestXsdFile()";
			m_Log.LogRoutineIn(strRoutine);

			try
			{
				File.WriteAllText(Path.Combine(Level2, Constants.ManifestSchemaFileName), Constants.ManifestXsd);
			}
			catch (Exception ex)
			{
				m_Log.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// Copies the session log into Level2. The log is closed for the copy and reopened after.
		/// </summary>
		public void SaveLogFile()
		{
			string strRoutine = "SaveLogFile()";
			m_Log.LogRoutineIn(strRoutine);
			m_Log.LogClose();

			try
			{
				File.Copy(m_Log.LogFilename, Path.Combine(Level2, Constants.DriverPackBuildLogFileName), true);
			}
			finally
			{
				m_Log.LogOpen(m_Log.LogFilename, true);
			}

			m_Log.LogRoutineOut(strRoutine);
		}

		/// <summary>
		/// The archive's file name, the same for each run of one pack and OS: Name_OS.zip.
		/// </summary>
		public string GetNewZipFilename()
		{
			return string.Format("{0:s}_{1:s}.zip", ReplaceInvalidCharacters(Name).Replace(' ', '_'), OsCode);
		}

		/// <summary>
		/// The CVA read through CvaParser, or the .dpb beside it when there is one: the .dpb
		/// stands in for the CVA's DPB compliance and INF paths.
		/// </summary>
		private static CvaEntity ReadPackage(string strCvaFilename)
		{
			string strDpbFilename = Path.ChangeExtension(strCvaFilename, ".dpb");
			return CvaParser.Parse(File.ReadAllLines(File.Exists(strDpbFilename) ? strDpbFilename : strCvaFilename));
		}

		/// <summary>
		/// The INF paths listed under the OS's own key. Matched here because
		/// DevicesInfPath.GetInfPathList refuses the generic codes WT32, WT64 and WTIOT64.
		/// </summary>
		private string[] GetInfPaths(CvaEntity cva)
		{
			foreach (KeyValuePair<string, string[]> kv in cva.DevicesInfPath ?? Enumerable.Empty<KeyValuePair<string, string[]>>())
			{
				if (kv.Key.Equals(OsCode, StringComparison.OrdinalIgnoreCase))
				{
					return kv.Value;
				}
			}
			return new string[0];
		}

		private int CopyDirectory(string strSource, string strDestination)
		{
			int iFiles = 0;
			Directory.CreateDirectory(strDestination);
			foreach (string strFile in Directory.GetFiles(strSource).Where(IsExtensionIncluded))
			{
				File.Copy(strFile, Path.Combine(strDestination, Path.GetFileName(strFile)), true);
				iFiles++;
			}
			foreach (string strDirectory in Directory.GetDirectories(strSource))
			{
				iFiles += CopyDirectory(strDirectory, Path.Combine(strDestination, Path.GetFileName(strDirectory)));
			}
			return iFiles;
		}

		/// <summary>
		/// Extensions are matched ignoring case; '?' and '*' are wildcards, so "??_" takes
		/// compressed files such as "in_" and "sy_".
		/// </summary>
		private bool IsExtensionIncluded(string strFile)
		{
			if (Extensions == null || Extensions.Length == 0 || Extensions.Contains("*"))
			{
				return true;
			}
			string strExtension = Path.GetExtension(strFile).TrimStart('.');
			return Extensions.Any(x => Regex.IsMatch(strExtension, "^" + Regex.Escape(x).Replace(@"\?", ".").Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase));
		}

		/// <summary>
		/// 003's writers read AnalyzeResult, whose Analyze() asks for the SoftPaq exe beside the
		/// CVA and refuses the generic OS codes, so the build hands it its own result.
		/// </summary>
		private AnalyzeResult NewAnalyzeResult(string strCvaFilename, string[] arrayInfPaths, string strFailure)
		{
			CvaEntity cva = CvaParser.Parse(File.ReadAllLines(strCvaFilename));
			return new AnalyzeResult(strCvaFilename, OsCode)
			{
				Status = arrayInfPaths.Length > 0 ? AnalyzeStatus.Ok : AnalyzeStatus.InvalidInfPathSectionError,
				Cva = cva,
				IsSoftPaq = !string.IsNullOrEmpty(cva.Softpaq?.SoftpaqNumber),
				InfPaths = arrayInfPaths,
				StatusDescription = arrayInfPaths.Length > 0 ? "Ok" : strFailure
			};
		}
	}
}
