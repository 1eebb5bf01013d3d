/*
 * Represents one Softpaq, MSKB or Custom update and tracks it through download, install-script
 * preparation, installation and reporting. Fetching and report output go to delegates passed to
 * the constructor, and the download, extraction and install-script stages are announced through
 * events raised by the On methods. Install runs a prepared command only when its SHA-256 hash
 * matches. Before that, it refuses BIOS softpaqs when the BIOS is locked or the credential policy
 * blocks the update. The outcome goes into InstallationStatus and InstallExitCode, which
 * PreInstall and SetDownloadFailed also set. Metadata lives in the nested UpdateInfo, parsed from
 * XML, and static helpers sanitize command lines, read INI sections and add a BIOS password
 * parameter.
 */
using IXVEVO.Common.Utilities;
using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Reports;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
	public class Solution
	{
		public enum SolutionType
		{
			Softpaq,
			MSKB,
			Custom
		}

		/// <summary>
		/// INSTALL_UNKNOWN through INSTALL_COMPLETED take 0 to 5 by implicit counting, while the
		/// last three are pinned to 8, 6 and 7, so declaration order does not give their values and
		/// inserting a member earlier shifts only the implicit ones.
		/// </summary>
		public enum InstallStatus
		{
			/// Unknown
			INSTALL_UNKNOWN = 0,

			/// Installation timed out
			INSTALL_TIMED_OUT,

			/// Installation failed because the silent install command is not supported
			INSTALL_SILENT_INSTALL_NOT_SUPPORTED,

			/// Installation task failed because there's no install command (e.g. device already has a higher version of the softpaq)
			INSTALL_SKIPPED_NO_INSTALL_CMD,

			/// Installation prerequisites not met
			INSTALL_PREREQ_NOT_MET,

			/// Installation completed
			INSTALL_COMPLETED,

			/// Installation skipped because BIOS is locked
			INSTALL_SKIPPED_BIOS_LOCKED = 8,

			/// Installation skipped because BIOS update policy prevents installation when Sure Admin is enabled
			INSTALL_SKIPPED_BEAM_ENABLED = 6,

			/// Installation skipped - failed to download
			INSTALL_SKIPPED_FAILED_TO_DOWNLOAD = 7
		}

		/// <summary>
		/// Invoked by Download to do the actual fetch; the Solution itself is passed in, so the
		/// delegate has its Info and public setters at hand.
		/// </summary>
		public delegate void DownloadDelegate(Solution sol, string downloadFolder, bool isDownloadAndExtract, WebDownloadJob webDownloadJob);

		public delegate void DownloadedEventHandler(Solution sol, string downloadFolder, bool isDownloadAndExtract);

		public delegate void ExtractedEventHandler(Solution sol, string extractedFolder);

		/// <summary>
		/// silentInstall is passed by ref so a subscriber can rewrite the install command in place;
		/// SetInstallScriptBIOSParams has exactly this shape.
		/// </summary>
		public delegate void InstallScriptParamsEventHandler(Solution sol, ref string silentInstall, string unpackFolder);

		public delegate void InstallScriptCreatedEventHandler(Solution sol, string installScriptPath);

		public delegate void CreateReportDelegate(Solution sol, SolutionsHTMLReport htmlReport);


		/// <summary>
		/// Bit flags, so values can be combined with | and parsed from comma-separated names.
		/// </summary>
		[Flags]
		public enum ContentType
		{
			Unknown = 0,
			Uwp = 0x1
		}

		/// <summary>
		/// Child element names; UpdateInfo(XmlNode) passes several of them to SelectSingleNode, so
		/// changing a value changes which XML element is read.
		/// </summary>
		public static readonly string COL_IDREF = "IdRef";
		public static readonly string COL_SUPERSEDES = "Supersedes";
		public static readonly string COL_ID = "Id";
		public static readonly string COL_NAME = "Name";
		public static readonly string COL_CATEGORY = "Category";
		public static readonly string COL_VERSION = "Version";
		public static readonly string COL_VENDOR = "Vendor";
		public static readonly string COL_RELEASETYPE = "ReleaseType";
		public static readonly string COL_SSMCOMPLIANT = "SSMCompliant";
		public static readonly string COL_DPBCOMPLIANT = "DPBCompliant";
		public static readonly string COL_SILENTINSTALL = "SilentInstall";
		public static readonly string COL_URL = "Url";
		public static readonly string COL_RELEASENOTESURL = "ReleaseNotesUrl";
		public static readonly string COL_CVAURL = "CvaUrl";
		public static readonly string COL_MD5 = "MD5";
		public static readonly string COL_SHA256 = "SHA256";
		public static readonly string COL_SIZE = "Size";
		public static readonly string COL_DATERELEASED = "DateReleased";
		public static readonly string COL_CONTENTTYPES = "ContentTypes";
		public static readonly string COL_SUPPORTEDLANGS = "SupportedLanguages";
		public static readonly string COL_SUPPORTEDOS = "SupportedOS";
		public static readonly string COL_DESCRIPTION = "Description";
		public static readonly string COL_ISAPPLICABLE = "IsApplicable";
		public static readonly string COL_DEPENDENCIES = "Dependencies";
		public static readonly string COL_CONTENT = "Content";
		public const string COL_UPDATEINFO = "UpdateInfo";
		/// <summary>
		/// Same value as COL_ID.
		/// </summary>
		public const string COL_UPDATEINFO_ID = "Id";


		public SolutionType Type { get; private set; }
		public Recommendation TheRecommendation { get; private set; }

		// [INFO]
		public Solution.UpdateInfo Info;

		/// <summary>
		/// Set only inside the class hierarchy: reset by PreInstall, then overwritten by Install or
		/// SetDownloadFailed.
		/// </summary>
		public InstallStatus InstallationStatus { get; protected set; }

		/// <summary>
		/// The process exit code after a launched run finishes, otherwise an ExitCodeType value
		/// such as InstallFailed or FailedToDownloadSoftpaq.
		/// </summary>
		public int InstallExitCode { get; set; }

		public string DownloadedPath { get; set; }

		public string UnpackFolderPath { get; set; }

		public bool HPSign { get; set; }

		public string FailedURI { get; set; }

		public string FailedURIErrMessage { get; set; }

		public IXVEVO.ImageAssistant.ImagePal.Common.BackgroundJob.ErrorEnum FailedURIErrCode { get; set; }

		/// <summary>
		/// Stored by Download and OnDownloaded and read by SetInstallScriptBIOSParams to pick the
		/// password file.
		/// </summary>
		public PasswordBIOSAdmin BIOSAdminPassword { get; private set; }

		public bool BIOSAdminPasswordRequired { get; set; }

		public bool BeamCheckRequired { get; set; }

		protected DownloadDelegate DownloaderFunc { get; private set; }

		protected CreateReportDelegate CreateReportFunc { get; private set; }

		/// <summary>
		/// Raised only through the On methods below, each of which does nothing when no handler is
		/// attached.
		/// </summary>
		public event DownloadedEventHandler Downloaded;

		public event ExtractedEventHandler Extracted;

		public event InstallScriptParamsEventHandler InstallScriptParams;

		public event InstallScriptCreatedEventHandler InstallScriptCreated;


		/// <summary>
		/// Puts every status field at its no-error default and creates an empty Info, so callers
		/// can fill Info without a null check; recommendation, downloader and report may each be
		/// null.
		/// </summary>
		public Solution(SolutionType solutionType, Recommendation recommendation = null, DownloadDelegate downloader = null, CreateReportDelegate report = null)
		{
			this.Type = solutionType;
			this.TheRecommendation = recommendation;
			this.FailedURI = string.Empty;
			this.FailedURIErrMessage = string.Empty;
			this.FailedURIErrCode = IXVEVO.ImageAssistant.ImagePal.Common.BackgroundJob.ErrorEnum.ERROR_NO_ERROR;
			this.InstallationStatus = InstallStatus.INSTALL_UNKNOWN;
			this.InstallExitCode = 0;
			this.DownloaderFunc = downloader;
			this.CreateReportFunc = report;
			this.Info = new Solution.UpdateInfo();
		}

		/// <summary>
		/// Virtual so subclasses can add side effects; SolutionMSKB also overwrites the
		/// recommendation's Comments.
		/// </summary>
		public virtual void AttachTo(Recommendation recommendation)
		{
			this.TheRecommendation = recommendation;
		}

		/// <summary>
		/// Shaped for XmlSerializer: each repeated DPItem element becomes one array entry and the
		/// Firmware element maps to KBFirmware.
		/// </summary>
		public class UpdateInfoContent
		{
			[XmlElement("DPItem")]
			public UpdateInfoContent.DPItem[] DPItems { get; set; }

			[XmlElement("Firmware")]
			public KBFirmware KBFirmware { get; set; }


			public class DPItem
			{
				public string Name { get; set; }

				public string Version { get; set; }
			}
		}

		public class UpdateInfo
		{
			public UpdateInfo()
			{
				// Every string starts empty rather than null so readers can call string methods
				// directly; Supersedes, Contents, Advisories and IsApplicable stay null.
				this.Id = string.Empty;
				this.Name = string.Empty;
				this.Category = string.Empty;
				this.Version = string.Empty;
				this.Vendor = string.Empty;
				this.ReleaseType = string.Empty;
				this.SSMCompliant = string.Empty;
				this.DPBCompliant = string.Empty;
				this.SilentInstall = string.Empty;
				this.Url = string.Empty;
				this.ReleaseNotesUrl = string.Empty;
				this.CvaUrl = string.Empty;
				this.MD5 = string.Empty;
				this.Sha256 = string.Empty;
				this.Size = string.Empty;
				this.DateReleased = string.Empty;
				this.SupportedLanguages = string.Empty;
				this.SupportedOS = string.Empty;
				this.Description = string.Empty;
				this.ContentTypes = ContentType.Unknown;
			}

			public UpdateInfo(XmlNode item)
			{
				// Each field comes from the InnerText of the child element named by the matching
				// COL_ constant, and a missing element gives an empty string. When item is null
				// nothing is assigned and every property stays null; SupportedLanguages is not
				// read here, so it stays null either way.
				if (item != null)
				{
					XmlNode idNode = item.SelectSingleNode(COL_ID);
					XmlNode nameNode = item.SelectSingleNode(COL_NAME);
					XmlNode versionNode = item.SelectSingleNode(COL_VERSION);
					XmlNode vendorNode = item.SelectSingleNode(COL_VENDOR);
					XmlNode releaseTypeNode = item.SelectSingleNode(COL_RELEASETYPE);
					XmlNode ssmCompliantNode = item.SelectSingleNode(COL_SSMCOMPLIANT);
					XmlNode dpbCompliantNode = item.SelectSingleNode(COL_DPBCOMPLIANT);
					XmlNode urlNode = item.SelectSingleNode(COL_URL);
					XmlNode releaseNotesUrlNode = item.SelectSingleNode(COL_RELEASENOTESURL);
					XmlNode cvaUrlNode = item.SelectSingleNode(COL_CVAURL);
					XmlNode md5Node = item.SelectSingleNode(COL_MD5);
					XmlNode sha256Node = item.SelectSingleNode(COL_SHA256);
					XmlNode sizeNode = item.SelectSingleNode(COL_SIZE);
					XmlNode dateReleasedNode = item.SelectSingleNode(COL_DATERELEASED);
					XmlNode categoryNode = item.SelectSingleNode(COL_CATEGORY);
					XmlNode silentInstallNode = item.SelectSingleNode(COL_SILENTINSTALL);
					XmlNode descriptionNode = item.SelectSingleNode(COL_DESCRIPTION);
					XmlNode supportedOSNode = item.SelectSingleNode(COL_SUPPORTEDOS);
					this.Id = ((idNode == null) ? string.Empty : idNode.InnerText);
					this.Name = ((nameNode == null) ? string.Empty : nameNode.InnerText);
					this.Version = ((versionNode == null) ? string.Empty : versionNode.InnerText);
					this.ReleaseType = ((releaseTypeNode == null) ? string.Empty : releaseTypeNode.InnerText);
					this.SSMCompliant = ((ssmCompliantNode == null) ? string.Empty : ssmCompliantNode.InnerText);
					this.DPBCompliant = ((dpbCompliantNode == null) ? string.Empty : dpbCompliantNode.InnerText);
					this.Url = ((urlNode == null) ? string.Empty : urlNode.InnerText);
					this.ReleaseNotesUrl = ((releaseNotesUrlNode == null) ? string.Empty : releaseNotesUrlNode.InnerText);
					this.CvaUrl = ((cvaUrlNode == null) ? string.Empty : cvaUrlNode.InnerText);
					this.MD5 = ((md5Node == null) ? string.Empty : md5Node.InnerText);
					this.Sha256 = ((sha256Node == null) ? string.Empty : sha256Node.InnerText);
					this.Size = ((sizeNode == null) ? string.Empty : sizeNode.InnerText);
					this.DateReleased = ((dateReleasedNode == null) ? string.Empty : dateReleasedNode.InnerText);
					this.Category = ((categoryNode == null) ? string.Empty : categoryNode.InnerText);
					this.Vendor = ((vendorNode == null) ? string.Empty : vendorNode.InnerText);
					this.SilentInstall = ((silentInstallNode == null) ? string.Empty : silentInstallNode.InnerText);
					this.Description = ((descriptionNode == null) ? string.Empty : descriptionNode.InnerText);
					this.SupportedOS = ((supportedOSNode == null) ? string.Empty : supportedOSNode.InnerText);
					// ContentTypes falls back to Unknown when the element is missing, empty or
					// unparsable; parsing ignores case and accepts combined names or a number, so
					// "uwp" or "1" gives Uwp.
					XmlNode contentTypesNode = item.SelectSingleNode(COL_CONTENTTYPES);
					this.ContentTypes = ContentType.Unknown;
					if (contentTypesNode != null && !string.IsNullOrEmpty(contentTypesNode.InnerText))
					{
						ContentType value;
						if (Enum.TryParse<ContentType>(contentTypesNode.InnerText, true, out value))
						{
							this.ContentTypes = value;
						}
					}
				}
			}

			public string[] Supersedes;

			public string Id { get; set; }

			public string Name { get; set; }

			public string Category { get; set; }

			public string Version { get; set; }

			public string Vendor { get; set; }

			public string ReleaseType { get; set; }

			public string SSMCompliant { get; set; }

			public string DPBCompliant { get; set; }

			public string SilentInstall { get; set; }

			public string Url { get; set; }

			public string ReleaseNotesUrl { get; set; }

			public string CvaUrl { get; set; }

			public string MD5 { get; set; }

			public string Sha256 { get; set; }

			public string Size { get; set; }

			public string DateReleased { get; set; }

			public string SupportedLanguages { get; set; }

			public string SupportedOS { get; set; }

			public string Description { get; set; }

			public UpdateInfoContent Contents;

			public ContentType ContentTypes { get; set; }

			public IXVEVO.ImageAssistant.ImagePal.Models.CDSPlusDoc[] Advisories;

			public ConditionItems IsApplicable;

			/// <summary>
			/// Cache shared by all instances, filled on the first read that gets a non-empty value
			/// from KnowledgeBase.Urls.
			/// </summary>
			private static string _uwpUrl;
			public static string UwpUrl
			{
				get
				{
					if (!string.IsNullOrEmpty(_uwpUrl))
					{
						return _uwpUrl;
					}
					// If the lookup yields an empty value nothing is cached, so the next read
					// queries again.
					_uwpUrl = IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase.Urls.Get(IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase.Urls.UwpInstallNote, IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase.Urls.UwpInstallNoteDefault);
					return _uwpUrl;
				}
			}
		}

		public bool HasDownloadDelegate
		{
			get
			{
				return this.DownloaderFunc != null;
			}
		}

		public bool HasCreateReportDelegate
		{
			get
			{
				return this.CreateReportFunc != null;
			}
		}


		public virtual bool PreInstall(bool silently = true)
		{
			// Resetting first keeps a previous run's result from carrying over. A null
			// recommendation counts as prerequisites met; only DependenciesNotMet makes it return
			// false with INSTALL_PREREQ_NOT_MET and the InstallFailed exit code.
			this.InstallationStatus = InstallStatus.INSTALL_UNKNOWN;
			if (this.TheRecommendation != null && this.TheRecommendation.DependenciesNotMet)
			{
				this.InstallationStatus = InstallStatus.INSTALL_PREREQ_NOT_MET;
				this.InstallExitCode = (int)ExitCodeType.InstallFailed;
				Logger.Default.WriteLine("Installation prerequisites not met. Exit code = {0}.", new object[] { this.InstallExitCode });
				return false;
			}

			return true;
		}

		private bool IsBIOSSoftpaq()
		{
			// True only for Softpaq solutions whose Category begins with "BIOS" in any case, e.g.
			// "Bios Update"; a null Category yields false through the ?? operator.
			return Type == SolutionType.Softpaq &&
				   (Info.Category?.StartsWith("BIOS", StringComparison.OrdinalIgnoreCase) ?? false);
		}

		public virtual bool Install(string installCmd, string installCmdSha256, int waitInMinutes)
		{
			// Returns true whenever the command was launched, even if it then timed out or exited
			// with an error, so callers must read InstallationStatus and InstallExitCode for the
			// outcome; false means a BIOS check blocked it or it was never launched.
			bool result = false;
			Logger.Default.Verbose("Solution Install started " + installCmd, false);
			if (IsBIOSSoftpaq())
			{
				// "BIOS Update Credential Policy" Not Supported Device
				// Below value need get from
				//  Get-WMIObject -Namespace "root\IXVEVO\InstrumentedBIOS" -Class "HP_BIOSSettingInterface"  |Invoke-WmiMethod -Name "GetBiosSetting" -ArgumentList "BIOS Update Credential Policy"
				BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy credentialPolicy;
				// Read up front, though only the IsBeamEnabled check below uses it.
				credentialPolicy = BiosCredentialPolicyHelper.GetPolicyFromWmi();

				Logger.Default.WriteLine("Solution is a BIOS softpaq " + installCmd);
				// Null-conditional chain: a missing locator, view model or security center yields
				// null, the BIOS checks are skipped with only a log line, and installation
				// proceeds.
				TRSecurityCenter trSecurityCenter = (ViewModelLocator.Locator)?.AnalyzeImageSecurity?.SecurityCenter;
				if (trSecurityCenter != null)
				{
					// The lock is tested first, so a locked BIOS reports
					// INSTALL_SKIPPED_BIOS_LOCKED even when the next condition would also hold;
					// both branches also set Environment.ExitCode so the process exit code
					// reflects the block.
					if (trSecurityCenter?.IsLockBiosVersion == true)
					{
						Logger.Default.WriteLine("BIOS is locked, cannot install.");
						this.InstallationStatus = InstallStatus.INSTALL_SKIPPED_BIOS_LOCKED;
						this.InstallExitCode = (int)ExitCodeType.InstallFailed;
						Environment.ExitCode = this.InstallExitCode;
						string info = "Installation skipped: " + Info.Id + " - " + Info.Name + $" cannot be installed because BIOS is locked, and BIOS update is not supported for the current BIOS Update Credential Policy.";
						Logger.Default.Error(info, true);
						OperationStatusMessage.SendFromNonUiThread(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, info);
						return false;
					}
					else if (trSecurityCenter.IsBeamEnabled == true
						&& trSecurityCenter.IsSecurePlatformManagementProvisioned == true
						&& (credentialPolicy == BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy.AlwaysRequireCredentials || credentialPolicy == BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy.NotPresent))
					{
						// Blocked only when all three hold: IsBeamEnabled,
						// IsSecurePlatformManagementProvisioned, and a policy of
						// AlwaysRequireCredentials or NotPresent; any other policy lets the
						// install continue.
						Logger.Default.WriteLine("SureAdmin is enabled, cannot install.");
						this.InstallationStatus = InstallStatus.INSTALL_SKIPPED_BEAM_ENABLED;
						this.InstallExitCode = (int)ExitCodeType.InstallFailed;
						Environment.ExitCode = this.InstallExitCode;
						string info = "Installation skipped: " + Info.Id + " - " + Info.Name + $" cannot be installed because IXVEVO Sure Admin is enabled, and BIOS update is not supported for the current BIOS Update Credential Policy.";
						Logger.Default.Error(info, true);
						OperationStatusMessage.SendFromNonUiThread(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, info);
						return false;
					}
				}
				else
				{
					Logger.Default.WriteLine("Failed to read BIOS security settings.");
				}
			}

			// The command runs only if the file exists, an expected hash was given and it equals
			// the file's SHA-256 compared case-insensitively, so a hex digest in either case is
			// accepted.
			if (File.Exists(installCmd) && !string.IsNullOrEmpty(installCmdSha256) && installCmdSha256.Equals(CryptographyHelper.GetSHA256Hash(installCmd), StringComparison.OrdinalIgnoreCase))
			{
				using (Process process = new Process())
				{
					ProcessStartInfo processStartInfo = new ProcessStartInfo();
					processStartInfo.FileName = installCmd;
					processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					process.StartInfo = processStartInfo;
					Logger.Default.WriteLine("Launching '{0}'", new object[] { process.StartInfo.FileName });
					process.Start();
					Logger.Default.WriteLine("Successfully launched installation.  Waiting up to {0} minutes to finish... ", new object[] { waitInMinutes });
					// The wait is in milliseconds: 30 minutes becomes 30 * 60 * 1000 = 1,800,000.
					process.WaitForExit(waitInMinutes * 60 * 1000);
					if (!process.HasExited)
					{
						this.InstallationStatus = InstallStatus.INSTALL_TIMED_OUT;
						this.InstallExitCode = (int)ExitCodeType.InstallFailed;
						string info = string.Format("Installation of {0} timed out after {1} minutes.", new object[]
						{
							process.StartInfo.FileName,
							waitInMinutes
						});
						Logger.Default.Error(info, true);
						OperationStatusMessage.SendFromNonUiThread(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, info);
					}
					else
					{
						this.InstallExitCode = process.ExitCode;
						// INSTALL_COMPLETED is set for any exit code; only 0 and 3010 are reported
						// as success.
						this.InstallationStatus = InstallStatus.INSTALL_COMPLETED;
						if (this.InstallExitCode == 0 || this.InstallExitCode == 3010)
						{
							string info = string.Format("Installation completed successfully. Exit code = {0}.", this.InstallExitCode);
							Logger.Default.WriteLine(info);
							OperationStatusMessage.SendFromNonUiThread(SubOperationType.InstallSoftpaq, LastOperationStatusType.Success, info);
							if (Settings.Default.AutoCleanup)
							{
								// Cleanup runs only after a successful exit and only when the
								// AutoCleanup setting is on.
								this.DoAutoCleanup(installCmd);
							}
						}
						else
						{
							string info = string.Format("Installation completed with error. Exit code = {0}.", this.InstallExitCode);
							Logger.Default.WriteLine(info);
							OperationStatusMessage.SendFromNonUiThread(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, info);
						}
					}
				}
				result = true;
			}
			else
			{
				// Reached when the file is missing, no expected hash was given, or the hash
				// differs; result stays false.
				this.InstallationStatus = InstallStatus.INSTALL_SKIPPED_NO_INSTALL_CMD;
				this.InstallExitCode = (int)ExitCodeType.InstallFailed;
				string text = string.Empty;
				if (File.Exists(installCmd))
				{
					text = "The installCmdSha256 is null or empty";
					Logger.Default.WriteLine(text);
				}
				else
				{
					text = "Unable to launch '" + installCmd + "'. The file is missing.";
					Logger.Default.WriteLine(text);
				}
				OperationStatusMessage.SendFromNonUiThread(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, text);
			}
			return result;
		}

		private void DoAutoCleanup(string installCmd)
		{
			// Deletes the unpack folder, the downloaded file, its sibling .cva and .html files
			// named after Info.Id, the folder holding installCmd, and that folder's parent if left
			// empty. Any exception is logged and swallowed, so cleanup never changes the install
			// outcome.
			try
			{
				if (!string.IsNullOrEmpty(UnpackFolderPath))
				{
					DPBJob.TryDeleteDirectory(UnpackFolderPath);
				}

				// With no DownloadedPath the method stops after the unpack folder, so the install
				// folder is kept too.
				if (string.IsNullOrEmpty(DownloadedPath))
				{
					return;
				}

				if (File.Exists(DownloadedPath))
				{
					File.Delete(DownloadedPath);
				}
				// E.g. DownloadedPath C:\dl\X1.exe with Info.Id X1 gives C:\dl\X1.cva here and
				// C:\dl\X1.html below.
				string cvaPath = Path.Combine(Path.GetDirectoryName(DownloadedPath), Info.Id + ".cva");
				if (!string.IsNullOrEmpty(cvaPath) && File.Exists(cvaPath))
				{
					File.Delete(cvaPath);
				}
				string htmlPath = Path.Combine(Path.GetDirectoryName(DownloadedPath), Info.Id + ".html");
				if (!string.IsNullOrEmpty(htmlPath) && File.Exists(htmlPath))
				{
					File.Delete(htmlPath);
				}

				// For installCmd C:\work\X1\install.cmd this removes C:\work\X1, then C:\work only
				// if it has no files or subfolders left.
				string installFolderPath = Path.GetDirectoryName(installCmd);

				DPBJob.TryDeleteDirectory(installFolderPath);

				string installParentPath = Path.GetDirectoryName(installFolderPath);

				if (Directory.GetFiles(installParentPath).Length < 1 && Directory.GetDirectories(installParentPath).Length < 1)
				{
					DPBJob.TryDeleteDirectory(installParentPath);
				}
			}
			catch (Exception ex)
			{
				Logger.Default.WriteLine("Exception " + ex.Message + " during Autocleanup");
			}
		}

		public virtual void Download(string downloadFolder, PasswordBIOSAdmin biosAdminPassword, bool isDownloadAndExtract, IXVEVO.ImageAssistant.ImagePal.Common.WebDownloadJob webDownloadJob)
		{
			// Without a downloader only the password is stored. Otherwise Downloaded is raised
			// through OnDownloaded once the delegate call returns.
			this.BIOSAdminPassword = biosAdminPassword;
			if (this.DownloaderFunc != null)
			{
				this.DownloaderFunc(this, downloadFolder, isDownloadAndExtract, webDownloadJob);

				this.OnDownloaded(downloadFolder, biosAdminPassword, isDownloadAndExtract);
			}
		}

		public virtual void Report(SolutionsHTMLReport htmlReport)
		{
			if (this.CreateReportFunc != null)
			{
				this.CreateReportFunc(this, htmlReport);
			}
		}

		public virtual void OnDownloaded(string downloadFolder, PasswordBIOSAdmin biosAdminPassword, bool isDownloadAndExtract)
		{
			// Stores the password again so a caller raising this directly, without Download, still
			// sets it before subscribers run.
			this.BIOSAdminPassword = biosAdminPassword;
			if (this.Downloaded != null)
			{
				this.Downloaded(this, downloadFolder, isDownloadAndExtract);
			}
		}

		public virtual void OnExtracted(string extractedFolder)
		{
			if (this.Extracted != null)
			{
				this.Extracted(this, extractedFolder);
			}
		}

		public virtual void OnInstallScriptParams(ref string silentInstall, string unpackFolder)
		{
			// Each subscriber receives the same ref string in turn, so later handlers see changes
			// made by earlier ones.
			if (this.InstallScriptParams != null)
			{
				this.InstallScriptParams(this, ref silentInstall, unpackFolder);
			}
		}

		public virtual void OnInstallScriptCreated(string installScriptPath)
		{
			if (this.InstallScriptCreated != null)
			{
				this.InstallScriptCreated(this, installScriptPath);
			}
		}

		public void SetDownloadFailed()
		{
			// Sets both outcome fields together so InstallationStatus and InstallExitCode agree.
			this.InstallExitCode = (int)ExitCodeType.FailedToDownloadSoftpaq;
			this.InstallationStatus = InstallStatus.INSTALL_SKIPPED_FAILED_TO_DOWNLOAD;
		}

		/// <summary>
		/// CharSet.Auto selects the Unicode entry point on current Windows, so nSize counts
		/// two-byte characters, which the public overload below accounts for.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int GetPrivateProfileSection(string lpAppName, byte[] lpszReturnBuffer, int nSize, string lpFileName);


		//
		// Ensure that file paths in command line are quoted
		// Added a flag - isQuoted - to indicate leading quotation '"'
		//
		public static string SanitizeInstallCmd(string installCmd)
		{
			// A null installCmd throws here. After trimming, the only change is a space inserted
			// after a closing quote that is directly followed by a non-space: "a b""c d" becomes
			// "a b" "c d" and "x"y becomes "x" y.
			StringBuilder str = new StringBuilder(installCmd.Length);
			installCmd = installCmd.Trim();

			bool isQuoted = false;
			bool isEndQuotation = false;
			bool isSpaceAdded = false;
			foreach (char c in installCmd)
			{
				if (isEndQuotation)
				{
					// Add a space between two consecutive arguments
					if (c != ' ' && isSpaceAdded)
					{
						str.Append(' ');
					}
					isEndQuotation = false;
				}
				// isQuoted toggles on each quote, so spaces inside quotes are copied without
				// ending an argument; an unquoted space clears isSpaceAdded, so it never triggers
				// an extra space.
				if (c == '"')
				{
					if (!isQuoted)
					{
						isQuoted = true;
					}
					else
					{
						isQuoted = false;
						isEndQuotation = true;
						isSpaceAdded = true;
					}
				}
				else if (c == ' ' && !isQuoted)
				{
					isEndQuotation = true;
					isSpaceAdded = false;
				}
				str.Append(c);
			}

			return str.ToString();
		}




		public static string[] GetPrivateProfileSection(string section, string iniFilePath)
		{
			// nSize is passed as half the byte count, in characters. The API returns nSize - 2
			// when the section does not fit, so the loop grows the buffer by 1024 bytes until the
			// result is smaller: 2048 bytes is 1024 characters, a return of 1022 means truncation,
			// and the next try uses 3072 bytes.
			int bufferSize = 2048;
			byte[] buffer = new byte[bufferSize];

			while (GetPrivateProfileSection(section, buffer, bufferSize / 2, iniFilePath) >= bufferSize / 2 - 2)
			{
				bufferSize += 1024;
				buffer = new byte[bufferSize];
			}

			// Decoded as UTF-16, nulls trimmed from both ends and split on null into one key=value
			// entry per element; a missing or empty section gives a single empty string.
			return Encoding.Unicode.GetString(buffer).Trim('\0').Split('\0');
		}


		// Adding code that accommodates the BIOS Administrator Password selection
		// [passing the parameter p using PwdFileName].

		//BIOS Admin.
		public static void SetInstallScriptBIOSParams(Solution sol, ref string silentInstall, string unpackFolder)
		{
			// Use takes CurrentPwdFileName, Set and Change take NewPwdFileName, any other usage
			// none; its signature matches InstallScriptParamsEventHandler, so it can be attached
			// to InstallScriptParams.
			string PasswordFileName = string.Empty;

			if (sol.BIOSAdminPassword != null)
			{
				Logger.Default.Verbose(string.Format("Solution BIOS Administrator Password - For {0} - Current {1}", sol.BIOSAdminPassword.For, sol.BIOSAdminPassword.CurrentPwdFileName), false);

				if (sol.BIOSAdminPassword.For == PasswordBIOSAdmin.Usage.Use)
				{
					PasswordFileName = sol.BIOSAdminPassword.CurrentPwdFileName;
				}
				else if (sol.BIOSAdminPassword.For == PasswordBIOSAdmin.Usage.Set || sol.BIOSAdminPassword.For == PasswordBIOSAdmin.Usage.Change)
				{
					PasswordFileName = sol.BIOSAdminPassword.NewPwdFileName;
				}
				else
				{
					PasswordFileName = null;
				}

				// Add BIOS [admin] password parameter if it has a value
				if (!string.IsNullOrEmpty(PasswordFileName))
				{
					if (!string.IsNullOrEmpty(unpackFolder))
					{
						// The password is copied into unpackFolder\bin only when unpackFolder is
						// given; the parameter below is appended either way.
						string path = Path.Combine(unpackFolder, "bin");
						sol.BIOSAdminPassword.CopyTo(path);
						Logger.Default.Verbose(" --- CopyTo " + path, false);
					}

					// No space follows -p: "setup.exe -s" with pw.bin becomes "setup.exe -s
					// -ppw.bin".
					silentInstall = silentInstall + " -p" + PasswordFileName;
					Logger.Default.Verbose("--- Change silent install command to " + silentInstall, false);
				}
				else
				{
					Logger.Default.Verbose("--- BIOS Administrator Password Filename is null or empty", false);
				}
			}
			else
			{
				Logger.Default.Verbose("Solution BIOS Administrator Password is null", false);
			}
		}
	}
}
