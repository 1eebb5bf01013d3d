/*
 * Models one downloadable software package as an installable solution and tracks its download,
 * metadata and install-readiness state. Instances are built from a data row by GetInfo, either by
 * copying a catalog entry named by an id reference or by reading column values. SetContents,
 * SetAdvisories and SetSolutionIsApplicable then attach related XML data. UpdateDownloadedState
 * and CopyDownloaded record which package files exist on disk. SetInfoFromCVA reads return codes,
 * the silent command and dependencies from the package's CVA file once CVADownloaded is true.
 * PreInstall and Check_Beam_Status decide whether an install may proceed.
 */
using IXVEVO.ImageAssistant.ImagePal;
using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;


namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class SolutionSoftpaq : Solution
    {

        /// <summary>
        /// Set by callers, carried over by Copy and CopyDownloaded, and not read anywhere else in
        /// this class.
        /// </summary>
        public bool SoftpaqExtracted { get; set; } = false;   
        
        /// <summary>
        /// When downloaded, set with the SHA256 hash of the software install command line
        /// </summary>
        public string InstallCmdSha256 { get; set; } = null;
        /// <summary>
        /// Gates SetInfoFromCVA, which returns at once while this is false. It is set only by
        /// UpdateDownloadedState (when a .cva is found) and CopyDownloaded, and Copy resets it to
        /// false.
        /// </summary>
        public bool CVADownloaded { get; set; } = false;
        
        /// <summary>
        /// Stays null until SetInfoFromCVA finds a non-empty ReturnCode section. While it is null,
        /// each later call tries to read the section again.
        /// </summary>
        public string[] CVAReturnCodes { get; private set; } = null;
        public string CVASilentInstall { get; private set; }

        /// <summary>
        /// Holds the command line as left by the base class's OnInstallScriptParams, which can
        /// change it through its ref parameter.
        /// </summary>
        public string CVASilentInstallOverride { get; private set; }

        /// <summary>
        /// Space-joined rows of the CVA "Software Dependencies" section, filled at most once by
        /// SetInfoFromCVA.
        /// </summary>
        public string CVASoftwareDependencies { get; private set; }

        public bool HTMLDownloaded { get; set; } = false;

        public bool InfInstallRequired { get; set; } = false;

        public bool CreateInstallScript { get; set; } = true;

        public string DownloadSubFolder { get; set; } = null;

        #region Constructor(s)

        /// <summary>
        /// Chains to the base with every argument unchanged.
        /// </summary>
        public SolutionSoftpaq(SolutionType solutionType = SolutionType.Softpaq, Recommendation recommendation = null, DownloadDelegate downloader = null, CreateReportDelegate report = null) : 
            base(solutionType, recommendation, downloader, report)
        {
            CreateInstallScript = true;
        }

        /// <summary>
        /// Builds a solution with no recommendation, then fills in the three identifying Info
        /// fields.
        /// </summary>
        public SolutionSoftpaq(string softpaqId, string name, string version, DownloadDelegate downloader = null, CreateReportDelegate report = null, SolutionType solutionType = SolutionType.Softpaq) :
            this(solutionType, null, downloader, report)
        {
            Info.Id = softpaqId;
            Info.Name = name;
            Info.Version = version;
        }
        #endregion

        /// <summary>
        /// The base check runs first; the silent-install rule applies only when the base allows the
        /// install.
        /// </summary>
        public override bool PreInstall(bool silently = true)
        {
            bool ret = base.PreInstall(silently);

            if (ret)
            {
                // A package that is not marked SSM compliant cannot be installed silently. It is
                // refused with code 3011 on both the solution and, when possible, the process.
                if (silently && !IsSSMCompliant)
                {
                    InstallationStatus = InstallStatus.INSTALL_SILENT_INSTALL_NOT_SUPPORTED;
                    InstallExitCode = 3011;
                    ret = false;
                    // The process exit code is overwritten only while it is still 0, so a nonzero
                    // code set earlier by another step is kept.
                    if (Environment.ExitCode == 0)
                    {
                        Logger.Default.Verbose($"Skip installing {Info.Id} {Info.Name} because it is not SSM compliant", false);
                        Environment.ExitCode = 3011;
                    }
                }
            }
            return ret;
        }
    
        /// <summary>
        /// Check if the BIOS Settings Manager is enabled(running). If enabled, do not install this BIOS solution.
        /// </summary>
        /// <param name="isBeamEnabled">input value of beam enalbled or not</param>
        /// <returns>true or false</returns>
        public bool Check_Beam_Status(bool? isBeamEnabled)
        {
            bool ret = true;
            // A null input counts as false. For example, null or false returns true, while true
            // with BeamCheckRequired set returns false and marks the install skipped.
            if (isBeamEnabled.GetValueOrDefault() && BeamCheckRequired)
            {
                this.InstallationStatus = InstallStatus.INSTALL_SKIPPED_BEAM_ENABLED;
                ret = false;
            }
            return ret;
        }

        public override void OnInstallScriptParams(ref string silentInstall, string unpackFolder)
        {
            // The base runs first and may rewrite silentInstall, so the stored override is the
            // final value.
            base.OnInstallScriptParams(ref silentInstall, unpackFolder);
            CVASilentInstallOverride = silentInstall;
        }

        public void SetInfoFromCVA(string solCVAFilepath, string solCVAExtractedFilepath, bool isDownloadAndExtract = false)
        {
            // When downloading and extracting, the extracted copy of the CVA file is preferred if
            // it exists. Otherwise the given path is used.
            if (isDownloadAndExtract && File.Exists(solCVAExtractedFilepath))
            {
                solCVAFilepath = solCVAExtractedFilepath;
            }
            // Nothing is read until the CVA is known to be downloaded and the chosen file exists.
            if (!CVADownloaded || !File.Exists(solCVAFilepath))
            {
                return;
            }
            // Each of the three values is read only while it is still null. Repeated calls do not
            // overwrite it, and neither does a CVASilentInstall already copied in by
            // CopyDownloaded.
            if (CVAReturnCodes == null)
            {
                string[] returnCodeCvaRow = SolutionSoftpaq.GetPrivateProfileSection("ReturnCode", solCVAFilepath);
                if (returnCodeCvaRow != null && returnCodeCvaRow.Length > 0)
                {
                    List<string> returnCodeList = new List<string>();
                    for (int i = 0; i < returnCodeCvaRow.Length; ++i)
                    {
                        // Blank or whitespace-only rows are dropped, so a section with only blank
                        // rows yields an empty array rather than null.
                        if (string.IsNullOrWhiteSpace(returnCodeCvaRow[i]))
                        {
                            continue;
                        }
                        returnCodeList.Add(returnCodeCvaRow[i]);
                    }
                    CVAReturnCodes = returnCodeList.ToArray();
                }
            }
            if (CVASilentInstall == null)
            {
                string[] installExecutionRows = SolutionSoftpaq.GetPrivateProfileSection("Install Execution", solCVAFilepath);
                if (installExecutionRows != null && installExecutionRows.Length > 0)
                {
                    int num = installExecutionRows.Length;
                    // Find the first line with string "SilentInstall"
                    // Note there may be more than 1 'SilentInstall'
                    for (int i = 0; i < num; i++)
                    {
                        int pos = installExecutionRows[i].IndexOf('=');
                        // pos > 0 skips rows that start with '='. The key before '=' is trimmed
                        // and compared without regard to case. For example, " silentinstall
                        // =setup.exe /s" matches and passes "setup.exe /s" to SanitizeInstallCmd.
                        if (pos > 0 && string.Compare(installExecutionRows[i].Substring(0, pos).Trim(), "SilentInstall", true) == 0)
                        {
                            this.CVASilentInstall = SanitizeInstallCmd(installExecutionRows[i].Substring(pos + 1));
                            break; // only need to look at the first SilentInstall section
                        }
                    }
                }
            }
            if (CVASoftwareDependencies == null)
            {
                string[] dependenciesCvaRow = SolutionSoftpaq.GetPrivateProfileSection("Software Dependencies", solCVAFilepath);
                if (dependenciesCvaRow != null && dependenciesCvaRow.Length > 0)
                {
                    StringBuilder dependenciesSB = new StringBuilder();
                    for (int i = 0; i < dependenciesCvaRow.Length; ++i)
                    {
                        // Only null or empty rows are skipped. For example, rows "A=1" and "B=2"
                        // give "A=1 B=2" after the trailing space is trimmed.
                        if (!string.IsNullOrEmpty(dependenciesCvaRow[i]))
                        {
                            dependenciesSB.Append(dependenciesCvaRow[i]);
                            dependenciesSB.Append(' ');
                        }
                    }
                    CVASoftwareDependencies = dependenciesSB.ToString().Trim();
                }
            }
        }

        #region Copy, Download

        /// <summary>
        /// Creates a new instance of the same Type and copies the catalog metadata. Download state
        /// is not carried over: DownloadedPath, InstallCmdSha256 and the CVA-derived values stay
        /// unset.
        /// </summary>
        public SolutionSoftpaq Copy()
        {
            SolutionSoftpaq sol = new SolutionSoftpaq(this.Type);
            sol.Info.Id = this.Info.Id;
            sol.Info.Name = this.Info.Name;
            sol.Info.Category =this.Info.Category;
            sol.Info.Version = this.Info.Version;
            sol.Info.Vendor = this.Info.Vendor;
            sol.Info.ReleaseType = this.Info.ReleaseType;
            sol.Info.SSMCompliant = this.Info.SSMCompliant;
            sol.Info.DPBCompliant = this.Info.DPBCompliant;
            sol.Info.SilentInstall = this.Info.SilentInstall;
            sol.Info.Url = this.Info.Url;
            sol.Info.ReleaseNotesUrl = this.Info.ReleaseNotesUrl;
            sol.Info.CvaUrl = this.Info.CvaUrl;
            sol.Info.MD5= this.Info.MD5;
            sol.Info.Sha256 = this.Info.Sha256;
            sol.Info.Size = this.Info.Size;
            sol.Info.DateReleased = this.Info.DateReleased;
            sol.Info.SupportedLanguages = this.Info.SupportedLanguages;
            sol.Info.SupportedOS = this.Info.SupportedOS;
            sol.Info.ContentTypes = this.Info.ContentTypes;

            sol.SoftpaqExtracted = this.SoftpaqExtracted;
            // The copy starts with both file flags cleared, so its files must be found again
            // through UpdateDownloadedState or CopyDownloaded.
            sol.CVADownloaded = false;
            sol.HTMLDownloaded = false;

            // These are plain assignments. The Supersedes array is shared with the source rather
            // than duplicated.
            sol.Info.Supersedes = this.Info.Supersedes;
            sol.Info.Contents = this.Info.Contents;
            sol.Info.Advisories = this.Info.Advisories;
            sol.Info.IsApplicable = this.Info.IsApplicable;

            sol.BIOSAdminPasswordRequired = this.BIOSAdminPasswordRequired;
            sol.BeamCheckRequired = this.BeamCheckRequired;
            return sol;
        }

        /// <summary>
        /// copy other solution's downloaded info to current solution
        /// </summary>
        /// <param name="sol">Solution</param>
        public void CopyDownloaded(SolutionSoftpaq sol)
        {
            // Only download-related state is taken. CVAReturnCodes, CVASoftwareDependencies and
            // CVASilentInstallOverride are left as they are on this instance.
            this.DownloadedPath = sol.DownloadedPath;
            this.DownloadSubFolder = sol.DownloadSubFolder;
            this.CVADownloaded = sol.CVADownloaded;
            this.HTMLDownloaded = sol.HTMLDownloaded;
            this.CVASilentInstall = sol.CVASilentInstall;
            this.SoftpaqExtracted = sol.SoftpaqExtracted;
            // A null InstallCmdSha256 on the source is logged as an empty value.
            byte[] tmpBytes = Encoding.Default.GetBytes(sol.InstallCmdSha256 ?? string.Empty);
            Logger.Default.Verbose($"CopyDownloaded setting InstallCmdSha256 to {tmpBytes.ToReadableString()}.", false);
            this.InstallCmdSha256 = sol.InstallCmdSha256;
            this.UnpackFolderPath = sol.UnpackFolderPath;
        }

        /// <summary>
        /// Update the downloaded state by checking if all the required 
        /// file are present in the folder
        /// required files are:
        /// 1. executable installer (e.g. sp12345.exe)
        /// 2. optionally installed html file ('sp12345.html')
        /// 3. command view of management file ('sp12345.cva')
        /// </summary>
        /// <param name="downloadFolder">the destination folder for storing installer</param>
        /// <param name="unpackFolder">the flder for storing unpacked file</param>
        public void UpdateDownloadedState(string downloadFolder, string unpackFolder)
        {
            // Flags here are only ever set to true and never cleared, so a file that has since
            // been removed stays marked as downloaded. Files are named after Info.Id, so Id
            // "sp12345" is looked up as "sp12345.exe".
            if (Directory.Exists(downloadFolder))
            {
                string installerPath = Path.Combine(downloadFolder, this.Info.Id + ".exe");

                // The installer is looked for only in the download folder. The .cva and .html
                // files may be found in either folder.
                if (File.Exists(installerPath))
                {
                    this.DownloadedPath = installerPath;
                }
                if (File.Exists(Path.Combine(downloadFolder, this.Info.Id + ".cva")))
                {
                    this.CVADownloaded = true;
                }
                if (File.Exists(Path.Combine(downloadFolder, this.Info.Id + ".html")))
                {
                    this.HTMLDownloaded = true;
                }
            }
            if (Directory.Exists(unpackFolder))
            {
                if (File.Exists(Path.Combine(unpackFolder, this.Info.Id + ".cva")))
                {
                    this.CVADownloaded = true;
                }
                if (File.Exists(Path.Combine(unpackFolder, this.Info.Id + ".html")))
                {
                    this.HTMLDownloaded = true;
                }
            }

        }

        #endregion

        #region Properties

        /// <summary>
        /// Return true if ReleaseType of this Softpaq is Critical
        /// </summary>
        public bool IsReleaseTypeCritical
        {
            get
            {
                // Case-insensitive. GetInfo normalizes release types starting with the critical
                // prefix to Strings.CRITICAL, so they match here.
                return string.Compare(Info.ReleaseType, Strings.CRITICAL, true) == 0;
            }
        }
       
        /// <summary>
        /// Return true if this Softpaq support Silent Install
        /// </summary>
        public bool IsSSMCompliant
        {
            get
            {
                // Accepts "true", "yes" or "1" in any case. A null or any other text, such as "Y",
                // gives false.
                return string.Compare(Info.SSMCompliant, "true", true) == 0 || string.Compare(Info.SSMCompliant, "yes", true) == 0 || string.Compare(Info.SSMCompliant, "1", true) == 0;
            }
        }

        /// <summary>
        /// Return true if this Softpaq support Silent offline
        /// </summary>
        public bool IsDPBCompliant
        {
            get
            {
                // Uses the same accepted values as IsSSMCompliant, but applies them to the
                // DPBCompliant field.
                return string.Compare(Info.DPBCompliant, "true", true) == 0 || string.Compare(Info.DPBCompliant, "yes", true) == 0 || string.Compare(Info.DPBCompliant, "1", true) == 0;
            }
        }

        public bool IsFirmware
        {
            get
            {
                // Whitespace is stripped before comparing, so "Device - Firmware" matches
                // "device-firmware". A null Category is treated as empty.
                string category = System.Text.RegularExpressions.Regex.Replace(Info.Category ?? string.Empty, @"\s+", "");

                return string.Compare(category, "firmware", StringComparison.OrdinalIgnoreCase) == 0 ||
                       string.Compare(category, "device-firmware", StringComparison.OrdinalIgnoreCase) == 0;
            }
        }

        public bool IsAccessories
        {
            get
            {
                string category = System.Text.RegularExpressions.Regex.Replace(Info.Category ?? string.Empty, @"\s+", "");
                // All whitespace is removed first, and the stripped category must start with
                // "dock-". For example, "Dock - Audio" becomes "Dock-Audio" and matches.
                return category.IndexOf("dock-", StringComparison.CurrentCultureIgnoreCase) == 0;
            }
        }

        /// <summary>
        /// Return true if this Softpaq is a Driver
        /// Note, if we change the category string in our local database, we need to update this as well
        /// </summary>
        public bool IsDriver
        {
            get
            {
                if (!string.IsNullOrEmpty(Info.Category))
                {
                    // Only space characters are removed here, unlike the regex used by IsFirmware
                    // and IsAccessories.
                    string strTmp = Info.Category.Replace(" ", string.Empty);
                    // Matches the exact category "driver" or any category starting with "driver-".
                    // For example, "Driver - Audio" becomes "Driver-Audio" and counts as a driver.
                    if (string.Compare(strTmp, "driver", true) == 0 || strTmp.IndexOf("driver-", 0, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Return true if this Softpaq is a DriverPack
        /// </summary>
        public bool IsDriverPack
        {
            get
            {
                // Qualifies on the exact category, compared without regard to case, or on a name
                // ending in "Driver Pack" other than "Driver - Driver Pack".
                if (string.Compare(this.Info.Category, "Manageability - Driver Pack", true) == 0 ||
                    (this.Info.Name.EndsWith("Driver Pack") && !this.Info.Name.EqualsIgnoreCase("Driver - Driver Pack")))
                {
                    // Names mentioning WinPE or Windows PE are excluded, using a case-sensitive
                    // Contains. For example, "WinPE 10 Driver Pack" returns false.
                    if (!(this.Info.Name.Contains("WinPE") || this.Info.Name.Contains("Windows PE")))
                        return true;
                }
                return false;
            }
        }
        #endregion


        #region Get Info from Xml

        /// <summary>
        /// Returns the whole matching UpdateInfo node deserialized as KBSoftpaq. It does so only
        /// when the XML reader is given, the row has child rows in the dependencies relation, and
        /// the table has an id column.
        /// </summary>
        public KBSoftpaq GetDependencies(DataRow row, StreamReader xml)
        {
            if (xml != null)
            {
                foreach (DataRelation rel in row.Table.ChildRelations)
                {
                    if (rel.ChildTable.TableName == Solution.COL_DEPENDENCIES)
                    {
                        if (row.GetChildRows(rel).Length > 0)
                        {
                            if (row.Table.Columns.Contains(UpdateInfoFields.COL_UPDATEINFO_ID))
                            {
                                string updateInfoId = row[UpdateInfoFields.COL_UPDATEINFO_ID].ToString();
                                // The lookup uses the row's UpdateInfo id as it appears in the
                                // data, not this solution's Info.Id.
                                XmlNode childrenNode = XmlHelper.SelectNode(xml, $"/ImagePal/Solutions/{Solution.COL_UPDATEINFO}[{UpdateInfoFields.COL_UPDATEINFO_ID}='{updateInfoId}']");
                                if (childrenNode != null)
                                {
                                    try
                                    {
                                        // The first relation that yields a node decides the
                                        // result. A deserialization exception is discarded and the
                                        // method falls through to return null.
                                        return InfoBase.DeserializeNode<KBSoftpaq>(childrenNode);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the IsApplicable conditions of this solution's UpdateInfo (found by its Id) from
        /// the configuration's XML.
        /// </summary>
        public void SetSolutionIsApplicable(XmlDocument xml)
        {
            // The '//' path searches the whole document for the UpdateInfo whose id equals this
            // solution's Info.Id.
            XmlNode node = xml.SelectSingleNode($"//{Solution.COL_UPDATEINFO}[{UpdateInfoFields.COL_UPDATEINFO_ID}='{this.Info.Id}']/{Solution.COL_ISAPPLICABLE}");
            // When no node is found, any IsApplicable value already on Info is left unchanged.
            if (node != null)
            {
                this.Info.IsApplicable = InfoBase.DeserializeNode<ConditionItems>(node);
            }
        }

        public void SetContents(DataRow row, StreamReader xml)
        {
            // Cleared first, so a row without content, or a failed lookup or deserialization,
            // leaves Contents null rather than holding a stale value.
            this.Info.Contents = null;
            if (xml != null)
            {
                foreach (DataRelation rel in row.Table.ChildRelations)
                {
                    if (rel.ChildTable.TableName == Solution.COL_CONTENT)
                    {
                        if (row.GetChildRows(rel).Length > 0)
                        {
                            if (row.Table.Columns.Contains(UpdateInfoFields.COL_UPDATEINFO_ID))
                            {
                                // e.g. /ImagePal/Solutions/UpdateInfo[UpdateInfoId=123456]/Content
                                string updateInfoId = row[UpdateInfoFields.COL_UPDATEINFO_ID].ToString();
                                XmlNode childrenNode = XmlHelper.SelectNode(xml, $"/ImagePal/Solutions/{Solution.COL_UPDATEINFO}[{UpdateInfoFields.COL_UPDATEINFO_ID}='{updateInfoId}']/{Solution.COL_CONTENT}");
                                if (childrenNode != null)
                                {
                                    try
                                    {
                                        this.Info.Contents = InfoBase.DeserializeNode<UpdateInfoContent>(childrenNode);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Advisories come from the shared solution catalog entry with the same Id. The returned
        /// array is the same one stored on Info.
        /// </summary>
        public CDSPlusDoc[] SetAdvisories()
        {
            // Cleared up front, so an empty Id or an entry missing from the catalog leaves
            // Advisories null.
            this.Info.Advisories = null;

            if (string.IsNullOrEmpty(this.Info.Id))
            {
                return null;
            }
            SolutionSoftpaq sp = Solutions.GetSolution(this.Info.Id, false);
            if (sp != null)
            {
                this.Info.Advisories = sp.Info.Advisories;
                return sp.Info.Advisories;
            }
            return null;
        }

        /// <summary>
        /// Uses one of two paths. An IdRef column with a value copies the catalog solution of that
        /// id. Otherwise, an Id column builds a new solution from whichever columns the table has.
        /// The result is null when neither applies or the referenced id is not in the catalog.
        /// </summary>
        public static SolutionSoftpaq GetInfo(DataRow row)
        {
            SolutionSoftpaq sol = null;
            if (row.Table.Columns.Contains(COL_IDREF) && !string.IsNullOrEmpty(row[COL_IDREF].ToString()))
            {
                sol = Solutions.GetSolution(row[COL_IDREF].ToString().Trim(), false);
                if (sol != null)
                {
                    // The copy keeps the catalog instance unchanged, and starts with CVADownloaded
                    // and HTMLDownloaded false.
                    sol = sol.Copy();
                }
            }
            else if (row.Table.Columns.Contains(COL_ID))
            {
                sol = new SolutionSoftpaq();
                // Each optional column is read with a direct string cast. Only ContentTypes and
                // Supersedes are checked against DBNull first.
                sol.Info.Id = (string)row[COL_ID];

                if (row.Table.Columns.Contains(COL_NAME))
                {
                    sol.Info.Name = (string)row[COL_NAME];
                }
                if (row.Table.Columns.Contains(COL_CATEGORY))
                {
                    sol.Info.Category = (string)row[COL_CATEGORY];
                }
                if (row.Table.Columns.Contains(COL_VERSION))
                {
                    sol.Info.Version = (string)row[COL_VERSION];
                }
                if (row.Table.Columns.Contains(COL_VENDOR))
                {
                    sol.Info.Vendor = (string)row[COL_VENDOR];
                }
                if (row.Table.Columns.Contains(COL_RELEASETYPE))
                {
                    sol.Info.ReleaseType = (string)row[COL_RELEASETYPE];
                    if (!string.IsNullOrEmpty(sol.Info.ReleaseType))
                    {
                        // The value is trimmed and matched by prefix against the model's
                        // release-type constants in the order critical, recommended, routine. Text
                        // matching none of them keeps its trimmed form.
                        sol.Info.ReleaseType = sol.Info.ReleaseType.Trim();
                        if (sol.Info.ReleaseType.IndexOf(Softpaq.RELEASE_TYPE_CRITICAL, 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sol.Info.ReleaseType = Strings.CRITICAL;
                        }
                        else if (sol.Info.ReleaseType.IndexOf(Softpaq.RELEASE_TYPE_RECOMMENDED, 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sol.Info.ReleaseType = Strings.RECOMMENDED;
                        }
                        else if (sol.Info.ReleaseType.IndexOf(Softpaq.RELEASE_TYPE_ROUTINE, 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sol.Info.ReleaseType = Strings.RELEASE_TYPE_ROUTINE;
                        }
                    }
                }
                if (row.Table.Columns.Contains(COL_SSMCOMPLIANT))
                {
                    sol.Info.SSMCompliant = (string)row[COL_SSMCOMPLIANT];
                }
                if (row.Table.Columns.Contains(COL_DPBCOMPLIANT))
                {
                    sol.Info.DPBCompliant = (string)row[COL_DPBCOMPLIANT];
                }
                if (row.Table.Columns.Contains(COL_SILENTINSTALL))
                {
                    sol.Info.SilentInstall = (string)row[COL_SILENTINSTALL];
                }
                if (row.Table.Columns.Contains(COL_URL))
                {
                    sol.Info.Url = (string)row[COL_URL];
                }
                if (row.Table.Columns.Contains(COL_RELEASENOTESURL))
                {
                    sol.Info.ReleaseNotesUrl = (string)row[COL_RELEASENOTESURL];
                }
                if (row.Table.Columns.Contains(COL_CVAURL))
                {
                    sol.Info.CvaUrl = (string)row[COL_CVAURL];
                }
                if (row.Table.Columns.Contains(COL_MD5))
                {
                    sol.Info.MD5 = (string)row[COL_MD5];
                }
                if (row.Table.Columns.Contains(COL_SHA256))
                {
                    sol.Info.Sha256 = (string)row[COL_SHA256];
                }
                if (row.Table.Columns.Contains(COL_SIZE))
                {
                    sol.Info.Size = (string)row[COL_SIZE];
                }
                if (row.Table.Columns.Contains(COL_DATERELEASED))
                {
                    sol.Info.DateReleased = (string)row[COL_DATERELEASED];
                }
                // Defaults to Unknown and stays so when the column is missing, null, empty or not
                // parseable. Names are matched without regard to case by Enum.TryParse.
                sol.Info.ContentTypes = ContentType.Unknown;
                if (row.Table.Columns.Contains(COL_CONTENTTYPES) && row[COL_CONTENTTYPES] != DBNull.Value)
                {
                    string contentTypesText = (string)row[COL_CONTENTTYPES];

                    if (!string.IsNullOrEmpty(contentTypesText) && Enum.TryParse(contentTypesText, true, out ContentType contentType))
                    {
                        sol.Info.ContentTypes = contentType;
                    }
                }
                if (row.Table.Columns.Contains(COL_SUPPORTEDLANGS))
                {
                    sol.Info.SupportedLanguages = (string)row[COL_SUPPORTEDLANGS];
                }
                if (row.Table.Columns.Contains(COL_SUPPORTEDOS))
                {
                    sol.Info.SupportedOS = (string)row[COL_SUPPORTEDOS];
                }
                if (row.Table.Columns.Contains(COL_SUPERSEDES) && row[COL_SUPERSEDES] != DBNull.Value)
                {
                    // Splits on commas and spaces with empty entries removed, so "sp1, sp2" yields
                    // ["sp1", "sp2"].
                    sol.Info.Supersedes = ((string)row[COL_SUPERSEDES]).Trim().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }

            if (sol != null)
            {
                try
                {
                    // The IsApplicable relation applies to both paths, including catalog copies.
                    foreach (DataRelation rel in row.Table.ChildRelations)
                    {
                        if (rel.ChildTable.TableName == Solution.COL_ISAPPLICABLE)
                        {
                            var childrenRows = row.GetChildRows(rel);
                            foreach (DataRow childrenRow in childrenRows)
                            {
                                XmlDocument xml = new XmlDocument();
                                // For each child row, the XML of the whole DataSet is loaded.
                                // SetSolutionIsApplicable then searches it by the solution's
                                // Info.Id, so the result does not depend on which child row
                                // triggered the load.
                                xml.LoadXml(childrenRow.Table.DataSet.GetXml());
                                sol.SetSolutionIsApplicable(xml);
                            }
                        }
                    }
                }
                catch { }
            }
            return sol;
        }

        public string ExtractedSoftpaqFolderName
        {
            get
            {
                // The folder name is derived by the shared model helper from both Info.Id and
                // Info.Name, so changing either changes where extracted files are expected.
                return IXVEVO.ImageAssistant.ImagePal.Models.Softpaq.ExtractedFolderNameFormatted(this.Info.Id, this.Info.Name);
            }
        }

        #endregion

    }
}
