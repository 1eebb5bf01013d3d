/*
 * Supports downloading solutions: it checks for an internet connection, creates a download folder
 * with a fixed set of permissions, runs the download, and writes a batch script that installs what
 * was downloaded. The base class holds the connection and folder helpers. CreateFolder calls
 * ApplyACLToFolder once the directory exists. The Ex subclass does the download in a modal
 * GetSolutionProgressWnd and copies its result lists back to the caller. DoCreateInstallAllScript
 * asks CfgSettings for each solution's folders. It writes one block per solution that qualifies,
 * and deletes the script if no solution qualified.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Services
{
    using System;
    using System.Collections.Generic;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows;
    using IXVEVO.ImageAssistant.ImagePal.Common;
    using IXVEVO.ImageAssistant.ImagePal.Interfaces;
    using IXVEVO.ImageAssistant.ImagePal.Properties;
    using IXVEVO.ImageAssistant.ImagePal.ViewModels;
    using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
    using IXVEVO.ImageAssistant.ImagePal.Views;
    using Resources=IXVEVO.ImageAssistant.ImagePal.Resources;

    public abstract class DownloadSolutionService : IDownloadSolutionService
    {
        /// <summary>
        /// In the Ex subclass, the two ref lists are overwritten with the progress window's lists,
        /// and false means only that the user cancelled.
        /// </summary>
        public abstract bool DownloadSolutions(Recommendations downloadList, string downloadFilepath, JobOperation jobOperation, ref List<SolutionSoftpaq> successfullyDownloaded, ref List<SolutionSoftpaq> failedToDownload, bool cvaHtmlOnly = false, PasswordBIOSAdmin biosAdminPassword = null, bool moveFiles = true, bool forceCva = false);

        public abstract void DoCreateInstallAllScript(SolutionSoftpaq[] sols, JobOperation jobOperation, string downloadFolder);

        public PasswordBIOSAdmin.Usage BiosAdminPasswordUsage { get; set; }

        public bool CreateInstallAllScript { get; set; }

        /// <summary>
        /// Returns true when WebDownloadJob.HasInternetConnection succeeds. Otherwise it shows one
        /// popup with the NoInternetConnection exit code and returns false.
        /// </summary>
        public bool CanDownload(string proxyUrl, uint proxyPort, string proxyUsername = null, string proxyPassword = null, string proxyDomain = null)
        {
            bool canDownload = true;
            if (!WebDownloadJob.HasInternetConnection(out BackgroundJob.ErrorEnum error))
            {
                canDownload = false;
                // A secure-channel failure gets its own message, and the early return keeps the
                // generic message below from being shown as well.
                if (error == BackgroundJob.ErrorEnum.ERROR_SECURE_CHANNEL)
                {
                    PopupMsg.Show(
                        Resources.Strings.ERR_SECURE_CHANNEL_FAILURE,
                        Resources.Strings.DOWNLOAD_SOLUTIONS,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information,
                        Common.TR.ExitCodeType.NoInternetConnection);
                    return false;
                }

                PopupMsg.Show(
                    Resources.Strings.ERR_INTERNET_CONNECTION_REQUIRED,
                    Resources.Strings.DOWNLOAD_SOLUTIONS,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    Common.TR.ExitCodeType.NoInternetConnection);
            }
            // Reaching here with false means the generic no-connection popup has already been
            // shown.
            return canDownload;
        }

        /// <summary>
        /// Uses the proxy values saved in application settings.
        /// </summary>
        public bool CanDownload()
        {
            return CanDownload(Settings.Default.ProxyURL, Settings.Default.ProxyPort, Settings.Default.ProxyUser, Settings.Default.ProxyPassword, Settings.Default.ProxyDomain);
        }

        /// <summary>
        /// CreateDirectory also succeeds when the folder already exists, so an existing folder
        /// still has its permissions reset. If the permissions can't be applied, the failure is
        /// only logged and the method still returns true. Only an exception from creating the
        /// folder shows an error popup and returns false.
        /// </summary>
        public bool CreateFolder(string downloadFolder)
        {
            bool created = true;
            try
            {
                System.IO.Directory.CreateDirectory(downloadFolder);
                if (!ApplyACLToFolder(downloadFolder))
                {
                    Logger.Default.Error("Failed to apply ACL to " + downloadFolder, false);
                }
            }
            catch (Exception x)
            {
                PopupMsg.Show(
                    string.Format(Resources.Strings.ERR_CREATE_DOWNLOAD_FOLDER_FMT, x.Message),
                    Resources.Strings.DOWNLOAD_SOLUTIONS,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    Common.TR.ExitCodeType.FailedToCreateDownloadFolder);
                created = false;
            }
            return created;
        }

        /// <summary>
        /// Replaces every rule on the folder with three allow rules that subfolders and files
        /// inherit: full control for Administrators and LocalSystem, and read and execute for
        /// Authenticated Users. Returns false, after logging, when the folder is missing or any
        /// exception occurs.
        /// </summary>
        private static bool ApplyACLToFolder(string folderPath)
        {
            try
            {
                Logger.Default.Verbose("Applying ACL to: " + folderPath, false);
                var directoryInfo = new System.IO.DirectoryInfo(folderPath);
                if (!directoryInfo.Exists)
                {
                    Logger.Default.Verbose("Directory not found: " + folderPath, false);
                    return false;
                }

                directoryInfo.Refresh();
                DirectorySecurity security = directoryInfo.GetAccessControl();
                // Turns off inheritance from the parent folder and keeps the inherited rules as
                // explicit copies. The loop below can then remove those copies along with the
                // rest.
                security.SetAccessRuleProtection(true, true);

                // Asks for both explicit and inherited rules, so after this loop no earlier rule
                // is left in the security object.
                foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(SecurityIdentifier)))
                {
                    security.RemoveAccessRule(rule);
                }

                var administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                var localSystem = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                var authenticatedUsers = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

                security.AddAccessRule(new FileSystemAccessRule(
                    administrators,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
                security.AddAccessRule(new FileSystemAccessRule(
                    localSystem,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
                // Authenticated Users get no write right, so only Administrators and LocalSystem
                // can change files in the folder.
                security.AddAccessRule(new FileSystemAccessRule(
                    authenticatedUsers,
                    FileSystemRights.ReadAndExecute | FileSystemRights.Synchronize,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // All changes above are made to the in-memory security object, and only this call
                // writes them to the folder.
                directoryInfo.SetAccessControl(security);
                Logger.Default.Verbose("Permissions applied successfully to " + folderPath, false);
                return true;
            }
            catch (UnauthorizedAccessException x)
            {
                Logger.Default.Error("Access denied for " + folderPath + ": " + x.Message, false);
                return false;
            }
            catch (Exception x)
            {
                Logger.Default.Error("Failed to apply ACLs on " + folderPath + ": " + x.Message, false);
                return false;
            }
        }
    }

    internal class DownloadSolutionServiceEx : DownloadSolutionService
    {
        /// <summary>
        /// The progress window does the download while it is shown. A run that finishes with
        /// failures still returns true; only cancelling returns false.
        /// </summary>
        public override bool DownloadSolutions(Recommendations downloadList, string downloadFilepath, JobOperation jobOperation, ref List<SolutionSoftpaq> successfullyDownloaded, ref List<SolutionSoftpaq> failedToDownload, bool cvaHtmlOnly=false, PasswordBIOSAdmin biosAdminPassword = null, bool moveFiles = true, bool forceCva = false)
        {
            bool bCancelled;
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            // The request parameters are built from the workflow the main view model is currently
            // running.
            WebRequestParam reqParams = new WebRequestParam(ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.WorkFlow, true);
            using (new WaitCursor())
            using (var progWnd = new GetSolutionProgressWnd(Resources.Strings.GETTING_SOLUTIONS, downloadList, downloadFilepath, biosAdminPassword, jobOperation, reqParams, cvaHtmlOnly, moveFiles, forceCva))
            {
                progWnd.Owner = mainWindow;
                // ShowDialog blocks until the window closes, so the lists and the cancel flag read
                // below are final.
                progWnd.ShowDialog();
                successfullyDownloaded = progWnd.SuccessfullyDownloaded;
                failedToDownload = progWnd.FailedToDownload;
                bCancelled = progWnd.Cancelled;
            }
            return !bCancelled;
        }

        /// <summary>
        /// Does nothing for a null array or for DownloadAndInstall. For the other operations it
        /// writes a batch file at the path CfgSettings gives, with one block per qualifying
        /// solution.
        /// </summary>
        public override void DoCreateInstallAllScript(SolutionSoftpaq[] sols, JobOperation jobOperation, string downloadFolder)
        {
            if (sols == null || jobOperation == JobOperation.DownloadAndInstall)
            {
                return;
            }

            string installAllFilePath = CfgSettings.Default.InstallAllFilePath(downloadFolder, out string baseFolder);
            // Counts the solution blocks written; when it stays zero, the file is deleted after it
            // is closed.
            int NbScriptinInstallAllFile = 0;

            using (var sw = new System.IO.StreamWriter(installAllFilePath))
            {
                sw.WriteLine("@echo off");
                sw.WriteLine();
                sw.WriteLine("rem Switch to batch file directory");
                // Switches to the script's own folder so the relative paths written below resolve
                // against it. The popd at the end restores the caller's folder.
                sw.WriteLine("pushd \"%~dp0\"");
                foreach (var sol in sols)
                {
                    if (sol.IsSSMCompliant)
                    {
                        // The lowercased ID is the name of the downloaded executable, for example
                        // "<id>.exe".
                        string SoftPaqID = sol.Info.Id.ToLower();
                        // DownloadOnly points at the download folder, the other operations at the
                        // unpack folder, and the path is made relative to the base folder.
                        string unpackFilePath= ReportHTML.RelativePath(baseFolder, ((jobOperation == JobOperation.DownloadOnly) ?
                            CfgSettings.Default.DownloadFolder(sol, downloadFolder) :
                            CfgSettings.Default.UnpackFolder(sol, null, false, downloadFolder))) ;
                        // This absolute path is used only to check for files while the script is
                        // being generated, not written into the script.
                        string absoluteDownloadFolder = CfgSettings.Default.DownloadFolder(sol, downloadFolder);
                        // The subfolder is appended to the absolute path but put in front of the
                        // relative path. For example, subfolder "x" and relative path "sp1" give
                        // "x\sp1".
                        if (sol.DownloadSubFolder != null)
                        {
                            absoluteDownloadFolder=System.IO.Path.Combine(absoluteDownloadFolder, sol.DownloadSubFolder);
                            unpackFilePath = System.IO.Path.Combine(sol.DownloadSubFolder, unpackFilePath);
                        }
                        // DownloadAndExtract qualifies when install.cmd exists in the solution's
                        // UnpackFolderPath. DownloadOnly qualifies when the executable exists, the
                        // CVA silent install command is not empty, and CreateInstallScript is set.
                        // No other operation qualifies.
                        if (( jobOperation== JobOperation.DownloadAndExtract && System.IO.File.Exists(System.IO.Path.Combine(sol.UnpackFolderPath, "install.cmd")))||
                            (jobOperation == JobOperation.DownloadOnly  && System.IO.File.Exists(System.IO.Path.Combine(absoluteDownloadFolder, SoftPaqID + ".exe")) && !string.IsNullOrEmpty(sol.CVASilentInstall) && sol.CreateInstallScript))
                        {
                            NbScriptinInstallAllFile++;
                            sw.WriteLine();
                            sw.WriteLine("echo " + string.Format(Resources.Strings.INSTALLING_SOLUTION_FMT, sol.Info.Name));
                            if (jobOperation != JobOperation.DownloadOnly)
                            {
                                if (jobOperation == JobOperation.DownloadAndExtract)
                                {
                                    // Runs the solution's own install.cmd from inside its unpack
                                    // folder and then returns to the script folder.
                                    sw.WriteLine("pushd \"" + unpackFilePath+ "\"");
                                    sw.WriteLine("call install.cmd");
                                    sw.WriteLine("popd");
                                }
                            }
                            else
                            {
                                // An empty relative path means extracting under the system drive;
                                // for example, ID "sp1" gives %SystemDrive%\SWSetup\sp1.
                                string installIntoLocation = string.IsNullOrEmpty(unpackFilePath) ? "%SystemDrive%\\SWSetup\\" + SoftPaqID : unpackFilePath;

                                string passwordFilename = System.IO.Path.Combine(absoluteDownloadFolder, "currentbiossetuppwd.bin");

                                sw.WriteLine(SoftPaqID + ".exe -s -e -f \"" + installIntoLocation + "\"");
                                // The copy line is written only if the password file exists when
                                // the script is generated. The "if exist" in the script checks
                                // again when the script runs, and the copy output is discarded.
                                if (sol.BIOSAdminPasswordRequired && System.IO.File.Exists(passwordFilename))
                                {
                                    sw.WriteLine("if exist \"currentbiossetuppwd.bin\" copy \"currentbiossetuppwd.bin\" \"" + System.IO.Path.Combine(installIntoLocation, "currentbiossetuppwd.bin") + "\" >NUL  2>NUL");
                                }
                                sw.WriteLine("pushd \"" + installIntoLocation +"\"");
                                // An override command takes priority over the CVA silent install
                                // command. If both are null, an empty line is written.
                                sw.WriteLine(sol.CVASilentInstallOverride ?? sol.CVASilentInstall ?? string.Empty);
                                sw.WriteLine("popd");
                            }
                        }
                    }
                }

                //Exiting the script
                sw.WriteLine();
                sw.WriteLine(":done");
                // Matches the pushd at the top of the script.
                sw.WriteLine("popd");
            }
            // With no blocks written, the script is removed. A failed delete is ignored, and the
            // empty script stays on disk.
            if (NbScriptinInstallAllFile == 0)
            {
                try
                {
                    System.IO.File.Delete(installAllFilePath);
                }
                catch
                {
                }
            }
        }
    }
}
