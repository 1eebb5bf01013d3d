/*
 * Runs a forced install for this computer. It loads a reference image, either from the file path
 * in AppParam or from the cached offline reference for this computer's key. It then picks the
 * SoftPaqs that appear in that image and also exist as executables in the offline repository, and
 * installs them through a GetSolutionJob that runs to completion on the calling thread. BIOS
 * updates get password and provisioning flags from the BIOS security state read in the
 * constructor. Afterwards, matching advisories from the offline cache are attached to the
 * solutions and an HTML report of them is written.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Reports;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.Manageability.Data.Models;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// view model of ForceInstallView 
    /// </summary>
    internal class ForceInstallViewModel
    {
        /// <summary>
        /// TR key - variable name of target image
        /// </summary>
        private TRKey _targetKey;

        /// <summary>
        /// variable name of target image
        /// </summary>
        private string _targetFileName, _cdsFilename, _advisoriesBasePath, _targetFileNameFullPath;

        /// <summary>
        /// reference image from
        /// </summary>
        private ReferenceImage _baseReferenceImage;

        /// <summary>
        /// BG job
        /// </summary>
        private GetSolutionJob _BGJob;

        /// <summary>
        /// Suffix added to a file name to form its folder in the offline repository, e.g.
        /// 'name.cab' gives 'name.cab.dir'.
        /// </summary>
        private const string DIR_EXT = ".dir";

        /// <summary>
        /// Relative to the offline repository path; advisory files are looked up below it.
        /// </summary>
        private const string OFFLINE_REPOSITORY_CACHE_PATH = @".repository\cache\offline";

        private const string WMI_SETUP_PASSWORD = "Setup Password";

        /// <summary>
        /// list of solutions
        /// </summary>
        private List<SolutionSoftpaq> _solutions;

        /// <summary>
        /// Is bios setup password Set
        /// </summary>
        private bool _isBiosSetupPasswordSet;

        /// <summary>
        /// Read from WMI in the constructor and combined with _isBiosSetupPasswordSet to decide
        /// whether BIOS updates need admin credentials.
        /// </summary>
        private BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy _biosUpdateCredentialPolicy;

        /// <summary>
        /// constructor
        /// </summary>
        public ForceInstallViewModel()
        {
            // Reads the BIOS security data first, so the password and provisioning flags used here
            // and during the install reflect this machine.
            InitializeSecurityCenterForThisComputer();

            // Advisories are read from this cache folder under the offline repository once the
            // install has run.
            _advisoriesBasePath = Path.Combine(Settings.Default.OfflineRepositoryPath, OFFLINE_REPOSITORY_CACHE_PATH);
            // The target key, the BIOS password state and the credential policy are set only in
            // this branch, when no target file is configured.
            if (Settings.Default.TargetFile.IsNullOrEmpty())
            {
                _targetKey = new TRKey(isForceShowBios: true);

                //Initially _isBiosSetupPasswordSet set false. After compare bios setup password we get true or false.
                _isBiosSetupPasswordSet = ViewModelLocator.Locator?.AnalyzeImageSecurity?.SecurityCenter.IsBIOSSetupPasswordSet ?? false;
                _biosUpdateCredentialPolicy = BiosCredentialPolicyHelper.GetPolicyFromWmi();
            }
            // Only the second out value is kept: the file name later used to locate advisories,
            // with a .cab or .xml extension depending on the signing setting.
            _targetKey.Filenames(Settings.Default.HPSign ? ".cab" : ".xml", out string _, out _cdsFilename);
            // Publishes the product name to the WMI provider, so the reports written after the
            // install carry it.
            UpdateWmiProvider(_targetKey);
        }

        /// <summary>
        /// A missing locator, view model or security center is only logged; the BIOS flags read
        /// later then fall back to false.
        /// </summary>
        private void InitializeSecurityCenterForThisComputer()
        {
            TRSecurityCenter securityCenter = ViewModelLocator.Locator?.AnalyzeImageSecurity?.SecurityCenter;
            if (securityCenter == null)
            {
                Logger.Default.Verbose("SecurityCenter not available");
            }
            else
            {
                securityCenter.ReadBIOSSecurityData();
            }
        }

        /// <summary>
        /// Saves recommendation to HTML file 
        /// </summary>
        /// <returns></returns>
        public bool ForceInstall(object sender, string reportFolder)
        {
            Logger.Default.Verbose($"ForceInstall start");
            Logger.Default.WriteLine($"Saving recommendations as HTML started");
            // The folder argument becomes a full report file path inside it, 'Readme (yyyyMMdd
            // HHmmss).html' with the current local time.
            reportFolder = Path.Combine(reportFolder, $"{"Readme"} ({DateTime.Now.ToString("yyyyMMdd HHmmss")}){".html"}");

            // Get the image to install
            _baseReferenceImage = Task.Run(() =>
            {
                // Blocks on Result until loading ends. A path in AppParam takes priority over the
                // cached reference for this computer, and both loaders return an empty
                // ReferenceImage instead of failing on a missing or unreadable file.
                return AppParam.ReferenceFilePath.IsNotNullOrEmpty() ? GetReferenceImageFromFile(AppParam.ReferenceFilePath) : GetReferenceImageThisComputer();
            }).Result;

            // An empty image passes this check; InstallSoftPaqsInRepoForReferenceFile then rejects
            // it if it has no SystemId.
            if (_baseReferenceImage == null)
            {
                Logger.Default.WriteLine("Unable to read the reference file");
                return false;
            }

            OperationStatusMessage.Send(SubOperationType.DownloadReferenceFile, LastOperationStatusType.Success, IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_CONFIG_INFO);

            // Install runs the job to its end, so the report below holds what was installed.
            if (InstallSoftPaqsInRepoForReferenceFile())
            {
                // Get advisories
                FileInfo advisoriesFile = new FileInfo(_cdsFilename);
                string advisoriesPath = Path.Combine(_advisoriesBasePath, _cdsFilename + DIR_EXT, advisoriesFile.GetFileNameWithoutExtension() + ".xml");
                TRAdvisory trAd = null;
                try
                {
                    FileInfo advisoriesInfo = new FileInfo(advisoriesPath);
                    // A missing file leaves trAd null, so no advisories are attached, but the
                    // report is still written.
                    if (advisoriesInfo.Exists)
                    {
                        trAd = advisoriesInfo.ReadAllText().DeserializeXml<TRAdvisory>();
                    }
                }
                catch (Exception ex)
                {
                    // Read or parse failures are logged and not rethrown; the install result
                    // stands.
                    Logger.Default.WriteLine(ex.Message + " Saving recommendations as HTML failed");
                }

                try
                {
                    if (trAd?.Docs != null)
                    {
                        string langCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                        // Keeps documents whose language code contains the UI's two-letter code,
                        // ignoring case, and that name at least one product matching the target's
                        // product name and system family.
                        IEnumerable<CDSPlusDoc> filteredDocs = trAd.Docs.Where(d => d.LanguageCode.Contains(langCode, StringComparison.CurrentCultureIgnoreCase) &&
                                    d.Products.Names.Any(n => IsProductNameEqual(n, _targetKey.ProductName, _targetKey.SystemFamily)));
                        List<CDSPlusDoc> toBeAttached = new List<CDSPlusDoc>();
                        foreach (CDSPlusDoc trAdDoc in filteredDocs)
                        {
                            // Only customer advisories, product change notifications and bulletins
                            // are attached to the solutions.
                            if (trAdDoc.IsCustomerAdvisory || trAdDoc.IsProductChangeNotification || trAdDoc.IsBulletin)
                            {
                                toBeAttached.Add(trAdDoc);
                            }
                        }

                        AttachAdvisories(toBeAttached.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    // A failure while matching or attaching only loses the advisories; the report
                    // is still produced.
                    Logger.Default.WriteLine("Exception analyzing advisories for: " + ex.Message + " ");
                }
                OperationStatusMessage.Send(SubOperationType.ForceInstall, LastOperationStatusType.Success, Strings.COMPLETED);
                // WMI provider reports are written first; then the HTML report is built from
                // _solutions as filled by the install.
                WriteWmiProviderReports();
                ForceInstallHTMLReport report = new ForceInstallHTMLReport();
                // The method returns the report's result; the out file stream and creator are not
                // used here.
                return report.CreateForcedInstallHtmlReport(reportFolder, _targetKey.ProductName, _solutions, out FileStream fileStream, out SolutionsHTMLReport htmlCreator);
            }
            // Reached when no install job was started, e.g. the reference image had no SystemId or
            // the download folder could not be created.
            return false;
        }

        /// <summary>
        /// Both names are trimmed and lower-cased. With a family, the first product group whose
        /// name matches decides the result alone; otherwise, or when no group matches, the names
        /// are compared as word sets.
        /// </summary>
        private bool IsProductNameEqual(string cdsProdName, string targetProdName, string family)
        {
            cdsProdName = cdsProdName.Trim().ToLower();
            targetProdName = targetProdName.Trim().ToLower();

            if (!string.IsNullOrEmpty(family))
            {
                foreach (TRAdvisory.ProductGroupFamilies item in TRAdvisory.ProductFamilies)
                {
                    // A group matches when the advisory name equals the group name, or ends with
                    // it and what is left after removing it begins the target name. A target
                    // containing one hard-coded model word also matches an advisory naming
                    // business desktop.
                    if ((cdsProdName.Length > item.Name.Length && cdsProdName.EndsWith(item.Name) && (targetProdName.StartsWith(cdsProdName.Replace(item.Name, string.Empty)) ||
                                (targetProdName.Contains("prodesk") && cdsProdName.Contains("business desktop")))) ||
                                cdsProdName == item.Name)
                    {
                        // This group's verdict is final: true only if the family begins with one
                        // of its families, ignoring case; no later group or word compare is tried.
                        return item.Families.Any(fam => family.IndexOf(fam, 0, StringComparison.CurrentCultureIgnoreCase) == 0);
                    }
                }
            }
            else if (targetProdName.Contains("prodesk") && cdsProdName.Equals("hp business desktop pcs"))
            {
                // Without a family, this exact pairing is accepted outright; other names go on to
                // the word compare below.
                return true;
            }

            // More advanced compare for marketing names, e.g. 'IXVEVO PRO 3500 SERIES WINDOWS XP PROFESSIONAL 32-BIT/7 PROFESSIONAL 32-BIT' =~ 'IXVEVO Pro 3500 SFF' and is mt713899xcs.dat
            string[] cdsWords = TRAdvisory.SanitizeProductName(cdsProdName, out cdsProdName);
            string[] tgtWords = TRAdvisory.SanitizeProductName(targetProdName, out targetProdName);

            // Names with different word counts never match; otherwise the words are sorted and
            // compared ignoring case, so order does not matter, e.g. 'pro 3500 sff' equals 'sff
            // pro 3500'.
            if (cdsWords.Length == tgtWords.Length)
            {
                return cdsWords.OrderBy(a => a).SequenceEqual(tgtWords.OrderBy(b => b), StringComparer.CurrentCultureIgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// Attaches array of advisories
        /// </summary>
        /// <param name="docs"></param>
        public void AttachAdvisories(CDSPlusDoc[] docs)
        {
            // _solutions must be set; ForceInstall calls this only after
            // InstallSoftPaqsInRepoForReferenceFile returned true.
            foreach (SolutionSoftpaq sol in _solutions)
            {
                if (!string.IsNullOrEmpty(sol.Info.Id))
                {
                    // A document is relevant when its SoftPaq list names this solution's id,
                    // ignoring case; documents without a list are skipped.
                    CDSPlusDoc[] relevantDocs = Array.FindAll(docs, doc => doc.Softpaqs.Names != null && Array.Exists(doc.Softpaqs.Names, sp => string.Compare(sp, sol.Info.Id, true) == 0));
                    if (relevantDocs.Length > 0)
                    {
                        // Replaces any earlier advisories; solutions with no relevant documents
                        // keep what they had.
                        sol.Info.Advisories = relevantDocs;
                    }
                }
            }
        }

        private ReferenceImage GetReferenceImageFromFile(string referenceFilePath)
        {
            // An empty path, a missing file or an unparsable file all lead to an empty image from
            // this method; parse errors are only logged.
            if (referenceFilePath.IsNullOrEmpty())
            {
                return new ReferenceImage();
            }

            FileInfo referenceFile = new FileInfo(referenceFilePath);

            if (referenceFile.Exists)
            {
                try
                {
                    return referenceFile.ReadAllText().DeserializeXml<ReferenceImage>();
                }
                catch (Exception ex)
                {
                    Logger.Default.Verbose($"GetReferenceImageFromFile exception {ex.Message}");
                }
            }
            return new ReferenceImage();
        }

        /// <summary>
        /// Installs SoftPaqs of target image to the repository
        /// </summary>
        /// <returns></returns>
        private bool InstallSoftPaqsInRepoForReferenceFile()
        {
            Logger.Default.Verbose($"InstallSoftPaqsInRepoForReferenceFile");

            // Without a SystemId the image is treated as unusable: _solutions is cleared and
            // nothing is installed.
            if (_baseReferenceImage?.SystemInfo?.System?.SystemId == null || _baseReferenceImage.SystemInfo.System.SystemId.IsEmpty())
            {
                _solutions = null;
                return false;
            }

            // Candidates come from GetSolutions and are put in the knowledge base's install order
            // before the credential flags are set.
            _solutions = KnowledgeBase.SortByKbInstallSequence(GetSolutions(_baseReferenceImage, Settings.Default.OfflineRepositoryPath));

            Logger.Default.Verbose($"--- Checking BIOS credentials: _isBiosSetupPasswordSet = {_isBiosSetupPasswordSet}, _biosUpdateCredentialPolicy = {_biosUpdateCredentialPolicy}");
            // Combines the WMI policy with whether a setup password is set, both read in the
            // constructor.
            bool requireBiosCredentials = BiosCredentialPolicyHelper.ShouldRequireBiosCredentials(_biosUpdateCredentialPolicy, _isBiosSetupPasswordSet);
            Logger.Default.Verbose($"--- requireBiosCredentials = {requireBiosCredentials}");


            TRSecurityCenter securityCenter = ViewModelLocator.Locator?.AnalyzeImageSecurity?.SecurityCenter;
            bool isLockBiosVersion = securityCenter?.IsLockBiosVersion ?? false;
            // Counts as set only when both flags are true; a missing security center makes every
            // flag here false.
            bool isSureAdmin = (securityCenter?.IsBeamEnabled ?? false) && (securityCenter?.IsSecurePlatformManagementProvisioned ?? false);

            if (requireBiosCredentials)
            {
                // Handle 'BIOS Password Present (Admin)'
                Logger.Default.Verbose($"--- isBeamEnabledAndProvisioned = {isSureAdmin}");
                // Only solutions whose category starts with 'BIOS' are marked. Each gets the
                // admin-password flag, a beam check when isSureAdmin is true, and a handler that
                // adds BIOS parameters to its install script.
                _solutions.Where(sol => sol.Info?.Category?.StartsWith("BIOS", StringComparison.CurrentCultureIgnoreCase) ?? false).ForEach(sol =>
                {
                    sol.BIOSAdminPasswordRequired = true;
                    sol.BeamCheckRequired = isSureAdmin;
                    sol.InstallScriptParams += new Solution.InstallScriptParamsEventHandler(Solution.SetInstallScriptBIOSParams);
                });
            }

            //Prevent error if path not exist
            try
            {
                // The job downloads into this folder; creating it does nothing when it already
                // exists.
                Directory.CreateDirectory(Settings.Default.DownloadFolder);
            }
            catch
            {
                string folder = Settings.Default.DownloadFolder ?? "null path";
                Logger.Default.WriteLine("ForceInstall -- error creating the download folder " + folder);
                Logger.Default.WriteLine("Exiting with exit code: {0}", ExitCodeType.FailedToCreateDownloadFolder);
                // Failure here ends the application with a dedicated exit code and reports no
                // install.
                PopupMsg.TheApp.Shutdown((int)ExitCodeType.FailedToCreateDownloadFolder);
                return false;
            }
            // No password is passed when the BIOS version is locked, isSureAdmin is true, or
            // credentials are not required; e.g. required credentials with neither flag set gives
            // Use.
            int forcePassword = (isLockBiosVersion || isSureAdmin || !requireBiosCredentials) ? (int)PasswordBIOSAdmin.Usage.None : (int)PasswordBIOSAdmin.Usage.Use;
            PasswordBIOSAdmin passwordBIOSAdmin = new PasswordBIOSAdmin((PasswordBIOSAdmin.Usage)forcePassword, null, null);
            if (forcePassword != (int)PasswordBIOSAdmin.Usage.None)
            {
                // The configured password file is checked before a password source is chosen
                // below.
                Utilities.ValidateBiosPasswordFileForSilentMode(Settings.Default.BIOSPwdFile, requireBiosCredentials);

                // Record BIOS admin password as file if create in UI mode BIOS pass filename
                if (Settings.Default.UseBIOSPwdData)
                {
                    Logger.Default.Verbose($"--- Use BIOSPwdData");
                    passwordBIOSAdmin?.WritePasswordFile(Settings.Default.DownloadFolder, Settings.Default.BIOSPwdData);
                }
                else if (Settings.Default.BIOSPwdFile.IsNotNullOrEmpty())
                {
                    Logger.Default.Verbose($"--- use BIOSPwdFile {Settings.Default.BIOSPwdFile}");
                    // A failure here is logged with its error code but does not stop the install.
                    if (!passwordBIOSAdmin.CreatePasswordFile(Settings.Default.DownloadFolder, AppParam.IPC, Settings.Default.BIOSPwdFile))
                    {
                        Logger.Default.WriteLine("BIOS password file not created. Proceeding without BIOS password.");
                        Logger.Default.WriteLine($"Error code : {(int)ExitCodeType.FailedToCreateBiosAdminPasswordFile}");
                    }
                }
            }
            // The job takes the sorted, flagged solutions and the password helper; connection
            // settings are applied before Start.
            _BGJob = new GetSolutionJob(_solutions, Settings.Default.DownloadFolder, passwordBIOSAdmin);
            _BGJob.SetConnectionInfo(Settings.Default);
            // Run the job on this thread and wait for it
            _BGJob.Start(null, true);
            // True means the job ran to its end, so ForceInstall can report on _solutions.
            return true;
        }

        /// <summary>
        /// Reads ReferenceImage structure from cached file by key
        /// </summary>
        /// <returns></returns>
        public ReferenceImage GetReferenceImageThisComputer()
        {
            // Only the .cab target file name is used, stripped of its extension, e.g. 'key.cab'
            // gives 'key'.
            _targetFileName = CleanTrKeyFileName(_targetKey.Filenames(".cab", out string _, out string __));
            _targetFileNameFullPath = GetOfflineReferenceFilePath(_targetFileName);

            // A null path means no reference folder exists for this key.
            if (_targetFileNameFullPath.IsNullOrEmpty())
            {
                return new ReferenceImage();
            }

            FileInfo targetFile = new FileInfo(_targetFileNameFullPath);
            if (targetFile.Exists)
            {
                try
                {
                    return targetFile.ReadAllText().DeserializeXml<ReferenceImage>();
                }
                catch (Exception ex)
                {
                    Logger.Default.Verbose($"GetReferenceImageThisComputer exception {ex.Message}");
                }
            }
            return new ReferenceImage();
        }

        /// <summary>
        /// Null or empty names become empty, which GetOfflineReferenceFilePath turns into null.
        /// </summary>
        private string CleanTrKeyFileName(string trKeyFileName)
        {
            if (string.IsNullOrEmpty(trKeyFileName))
                return string.Empty;
            return Path.GetFileNameWithoutExtension(trKeyFileName);
        }

        private String GetOfflineReferenceFilePath(string imageFileName)
        {
            if (String.IsNullOrEmpty(imageFileName))
            {
                return null;
            }

            // E.g. 'key' gives the folder 'key.cab.dir' under the offline reference path and the
            // file 'key.xml' in it; the caller checks whether that file exists.
            string dirName = imageFileName + ".cab" + DIR_EXT;
            DirectoryInfo referenceDir = new DirectoryInfo(Path.Combine(Settings.Default.OfflineRepositoryPath, Settings.Default.OfflineReferenceRelativePath, dirName));
            if (referenceDir.Exists)
            {
                return Path.Combine(referenceDir.FullName, imageFileName + ".xml");
            }
            return null;
        }

        /// <summary>
        /// Gets list of <see cref="Solution"/> from the reference model, based on soft paqs that exist in the repository.
        /// </summary>
        /// <param name="reference">Reference model to analyze.</param>
        /// <param name="repoPath">Path to repository.</param>
        /// <returns>List of solutions with files existing in the repository.</returns>
        private List<SolutionSoftpaq> GetSolutions(ReferenceImage reference, string repoPath)
        {
            List<string> existingSoftPaqs = new List<string>();

            DirectoryInfo repository = new DirectoryInfo(repoPath);
            // Only top-level .exe files in the repository count; their names without extension are
            // the SoftPaq ids, e.g. 'sp1.exe' gives 'sp1'.
            foreach (FileInfo file in repository.GetFiles("*.exe"))
            {
                existingSoftPaqs.Add(Path.GetFileNameWithoutExtension(file.Name));
            }

            List<UpdateInfo> solutions = new List<UpdateInfo>();
            List<UpdateInfo> solutionsSupersededs = new List<UpdateInfo>();
            // Splits the repository ids into current and superseded solutions, each list sorted
            // newest first.
            GetRelevantSolutionAndSupersedes(reference, existingSoftPaqs, ref solutions, ref solutionsSupersededs);

            foreach (UpdateInfo updateInfo in solutionsSupersededs)
            {
                // A superseded entry is dropped when a current solution with a Supersedes value
                // names its id, or shares its Name or ColId, ignoring case. Otherwise it is
                // appended after the current ones and installed too.
                if (!solutions.Any(i => (i.Supersedes.IsNotNull() && ((i.Supersedes?.EqualsIgnoreCase(updateInfo.SoftpaqId) ?? false) || (i.Name?.EqualsIgnoreCase(updateInfo.Name) ?? false) || (i.ColId?.EqualsIgnoreCase(updateInfo.ColId) ?? false)))))
                {
                    solutions.Add(updateInfo);
                }
            }

            List<SolutionSoftpaq> result = new List<SolutionSoftpaq>();
            foreach (var item in solutions)
            {
                bool isParsed = false;
                var parsedContentType = Solution.ContentType.Unknown;
                if (item?.ContentTypes != null)
                {
                    // Parses ignoring case; missing or unknown content types become Unknown.
                    isParsed = Enum.TryParse<Solution.ContentType>(item.ContentTypes, true, out parsedContentType);
                }
                Solution.UpdateInfo solutionInfo = new Solution.UpdateInfo
                {
                    Id = item.SoftpaqId,
                    Name = item.Name,
                    Category = item.Category,
                    Version = item.Version.Version,
                    Vendor = item.Vendor,
                    ReleaseType = item.ReleaseType.ToString(),
                    SSMCompliant = item.SsmCompliant,
                    DPBCompliant = item.DpbCompliant,
                    SilentInstall = item.SilentInstall,
                    Url = item.Url,
                    ReleaseNotesUrl = item.ReleaseNotesUrl,
                    CvaUrl = item.CvaUrl,
                    MD5 = item.Md5,
                    Sha256 = item.Sha256,
                    Size = item.Size,
                    DateReleased = item.DateReleased,
                    SupportedLanguages = item.SupportedLanguage,
                    SupportedOS = item.SupportedOs,
                    Description = item.Description,
                    ContentTypes = isParsed ? parsedContentType : Solution.ContentType.Unknown
                };

                SolutionSoftpaq resultSol = new SolutionSoftpaq(Solution.SolutionType.Softpaq, null, null, null) { Info = solutionInfo };
                // When the install types include AutoInstallable, only SSM-compliant solutions are
                // kept; otherwise all are kept.
                if (!(AppParam.InstallTypes?.Contains(AppParam.InstallType.AutoInstallable) ?? false) || resultSol.IsSSMCompliant)
                {
                    result.Add(resultSol);
                }
            }

            return result;
        }

        private void GetRelevantSolutionAndSupersedes(ReferenceImage reference, List<string> repoSoftpaqIds, ref List<UpdateInfo> solutions, ref List<UpdateInfo> solutionsSupersededs)
        {
            // Each id is looked up in the current solutions first; only when that gives no match
            // with a selected category is the superseded list tried.
            foreach (string softpaqId in repoSoftpaqIds)
            {
                UpdateInfo solution = reference.Solutions.Find(i => i.SoftpaqId.EqualsIgnoreCase(softpaqId));
                // The solution's category, mapped through CvaCategoryToRecommendationCategory,
                // must be one of AppParam.Categories.
                if (solution.IsNotNull() && solution.SoftpaqId.IsNotNullOrEmpty() && AppParam.Categories.Any(c => c == RecommendationCategoryMethods.CvaCategoryToRecommendationCategory(solution.Category)))
                {
                    solutions.Add(solution);
                    continue;
                }

                solution = reference.SolutionsSuperseded.Find(i => i.SoftpaqId.EqualsIgnoreCase(softpaqId));
                if (solution.IsNotNull() && solution.SoftpaqId.IsNotNullOrEmpty() && AppParam.Categories.Any(c => c == RecommendationCategoryMethods.CvaCategoryToRecommendationCategory(solution.Category)))
                {
                    solutionsSupersededs.Add(solution);
                    continue;
                }
            }

            // Both lists end up newest first by DateReleased.
            solutions.Sort(CompareUpdateInfoByDescendingDate);
            solutionsSupersededs.Sort(CompareUpdateInfoByDescendingDate);
        }

        /// <summary>
        /// Null entries sort after all others; otherwise later release dates come first, e.g. x
        /// released earlier than y gives 1, putting y before x.
        /// </summary>
        private static int CompareUpdateInfoByDescendingDate(UpdateInfo x, UpdateInfo y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (y == null)
                {
                    return -1;
                }
                else
                {
                    try
                    {
                        DateTime xDate = DateTime.Parse(x.DateReleased);
                        DateTime yDate = DateTime.Parse(y.DateReleased);

                        return yDate.CompareTo(xDate);
                    }
                    catch
                    {
                        // If either date fails to parse, x sorts first.
                        return -1;
                    }
                }
            }
        }

        private void UpdateWmiProvider(TRKey targetKey)
        {
            // Runs only when the current application is App; otherwise the WMI provider is left
            // untouched.
            App app = Application.Current as App;
            if (app != null)
            {
                // Both the file name and the product name are set to the product name.
                app.WmiProviderHelper.SetFileName(targetKey.ProductName);
                app.WmiProviderHelper.SetProductName(targetKey.ProductName);
            }
        }

        private void WriteWmiProviderReports()
        {
            App app = Application.Current as App;
            if (app != null)
            {
                // Writes what the WMI provider collected; called once the install and advisory
                // steps are done.
                app.WmiProviderHelper.WriteBeforeExit();
            }
        }
    }
}
