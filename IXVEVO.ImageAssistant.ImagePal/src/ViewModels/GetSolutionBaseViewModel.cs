/*
 * Backs a dialog where the user picks a download folder, a job type and any BIOS admin passwords
 * before a download job starts. The job-type checkbox setters keep JobOperation in step with
 * whichever option was last switched on. The download-and-install checkbox also toggles whether
 * the extract option is enabled. One Initialize overload presets availability and password
 * prompts, the other presets the selected job. On OK the entered passwords are packed into a
 * PasswordBIOSAdmin, GoDownload is raised and the window closes, so callers should read
 * GoDownload, JobOperation and BIOSAdminPassword only after that.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using System;
using System.IO;
using System.Management;
using System.Security;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
using IXVEVO.ImageAssistant.ImagePal.Controls;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class GetSolutionBaseViewModel : ObservableRecipient
    {
        /// <summary>
        /// Derived from the checkbox setters rather than set directly; switching a checkbox off
        /// usually leaves the previous value in place.
        /// </summary>
        public JobOperation JobOperation { get; private set; }
        public bool AllowInstall { get; private set; }
        /// <summary>
        /// False after Initialize(bool, Usage) and set true only when OnOk gets past the password
        /// check.
        /// </summary>
        public bool GoDownload { get; private set; }
        public PasswordBIOSAdmin.Usage BIOSAdminPasswordUsage { get; private set; }
        /// <summary>
        /// Rebuilt by SetupBiosAdminPasswords, which disposes the previous instance first.
        /// </summary>
        public PasswordBIOSAdmin BIOSAdminPassword { get; private set; }
        /// <summary>
        /// Holds whatever SecurePassword the password box reported on its last change; null until
        /// then.
        /// </summary>
        public SecureString BiosAdminCurrentPassword { get; private set; }
        public SecureString BiosAdminNewPassword { get; private set; }
        public ICommand OkCommand { get; }
        public ICommand BrowseDownloadFolderCommand { get; }
        public ICommand DownloadFolderChangedCommand { get; }
        public ICommand BiosAdminCurrentPasswordChangedCommand { get; }
        public ICommand BiosAdminNewPasswordChangedCommand { get; }
        /// <summary>
        /// A plain object compared by reference, so no other value can match it as a token.
        /// </summary>
        public static readonly object CloseWindowNotificationToken = new object();

        private string _downloadFolder = null!;
        private string _installTip = null!;
        private bool _isDownloadOnly;
        private bool _isDownloadAndExtract;
        private bool _isDownloadAndInstall;
        private bool _isUpdateCva;
        private bool _isCreateDriverPack;
        private bool _isBiosPasswordNeeded;
        private bool _isBiosAdminCurrentPasswordNeeded;
        private bool _isBiosAdminNewPasswordNeeded;
        private bool _okCommandCanExecute = true;
        private bool _isDownloadOnlyEnabled = true;
        private bool _isDownloadAndExtractEnabled = true;
        private bool _isDownloadAndInstallEnabled = true;
        private bool _isCreateDriverPackEnabled = true;
        private bool _biosPasswordValidationInProgress;
        private string _biosPasswordValidationMessage = null!;
        private System.Windows.Media.Brush _biosPasswordValidationColor = null!;

        public GetSolutionBaseViewModel()
        {
            // The OK command takes the hosting Window as its parameter so OnOk can close it.
            OkCommand = new RelayCommand<Window>(OnOk);
            BrowseDownloadFolderCommand = new RelayCommand(OnBrowseDownloadFolder);
            DownloadFolderChangedCommand = new RelayCommand<string>(OnDownloadFolderChanged);
            // Matches the tooltip that IsDownloadAndInstallEnabled picks for the enabled state,
            // which is also the field's starting state.
            InstallTip = Strings.INSTALL_SOFTPAQS_SSM_TOOLTIP;
            BiosAdminCurrentPasswordChangedCommand = new RelayCommand<PasswordTextBox>(OnBiosAdminCurrentPasswordChanged);
            BiosAdminNewPasswordChangedCommand = new RelayCommand<PasswordTextBox>(OnBiosAdminNewPasswordChanged);
        }

        /// <summary>
        /// Setting IsDownloadAndInstallEnabled here also switches InstallTip. Stale passwords and
        /// GoDownload are cleared so the view model can be reused for another dialog.
        /// </summary>
        public virtual void Initialize(bool allowInstall, PasswordBIOSAdmin.Usage biosAdminPasswordUsage)
        {
            AllowInstall = allowInstall;
            IsDownloadAndInstallEnabled = allowInstall;
            BiosAdminCurrentPassword = null;
            BiosAdminNewPassword = null;
            SetupPasswordPrompts(biosAdminPasswordUsage);
            GoDownload = false;
        }

        /// <summary>
        /// Only IsBiosPasswordNeeded is set here; the current and new password prompt flags keep
        /// their old values. Job operations not listed below set no selection flag.
        /// </summary>
        public virtual void Initialize(JobOperation jobOperation, bool biosAdminPasswordRequired)
        {
            IsBiosPasswordNeeded = biosAdminPasswordRequired;
            if (jobOperation == JobOperation.DownloadOnly)
            {
                IsDownloadOnly = true;
                IsDownloadAndExtract = false;
            }
            else if (jobOperation == JobOperation.DownloadAndExtract)
            {
                // The order matters: IsDownloadOnly first sets JobOperation to DownloadOnly, then
                // IsDownloadAndExtract overrides it with DownloadAndExtract.
                IsDownloadOnly = true;
                IsDownloadAndExtract = true;
            }
            else if (jobOperation == JobOperation.DownloadAndInstall)
            {
                // Clearing extract first leaves JobOperation untouched. The install setter then
                // sets DownloadAndInstall and disables the extract option.
                IsDownloadAndExtract = false;
                IsDownloadAndInstall = true;
            }
            else if (jobOperation == JobOperation.UpdateCVA)
            {
                IsUpdateCva = true;
            }
        }

        /// <summary>
        /// Usage maps to prompts as follows: Use asks for the current password, Set for the new
        /// one, Change for both, and None for neither.
        /// </summary>
        protected void SetupPasswordPrompts(PasswordBIOSAdmin.Usage biosAdminPasswordUsage)
        {
            BIOSAdminPasswordUsage = biosAdminPasswordUsage;
            IsBiosPasswordNeeded = BIOSAdminPasswordUsage != PasswordBIOSAdmin.Usage.None;
            if (BIOSAdminPasswordUsage == PasswordBIOSAdmin.Usage.Use)
            {
                IsBiosAdminCurrentPasswordNeeded = true;
                IsBiosAdminNewPasswordNeeded = false;
            }
            else if (BIOSAdminPasswordUsage == PasswordBIOSAdmin.Usage.Set)
            {
                IsBiosAdminNewPasswordNeeded = true;
                IsBiosAdminCurrentPasswordNeeded = false;
            }
            else if (BIOSAdminPasswordUsage == PasswordBIOSAdmin.Usage.Change)
            {
                IsBiosAdminCurrentPasswordNeeded = true;
                IsBiosAdminNewPasswordNeeded = true;
            }
            else
            {
                IsBiosAdminCurrentPasswordNeeded = false;
                IsBiosAdminNewPasswordNeeded = false;
            }
        }

        /// <summary>
        /// Builds a folder under the shell download folder, named after the current product name
        /// once it has passed through ReplaceByEmpty with the invalid file name characters.
        /// </summary>
        protected string DownloadFolderDefault() => Path.Combine(FileDialog.ShellDownloadFolder, CfgSettings.Default.CurrentProductName.ReplaceByEmpty(Utilities.InvalidFileNameCharacters));

        /// <summary>
        /// Does nothing for Usage.None, leaving any existing BIOSAdminPassword alone. Otherwise it
        /// disposes the old object and builds a new one that carries only the passwords the usage
        /// needs.
        /// </summary>
        public void SetupBiosAdminPasswords(SecureString currentPwd, SecureString newPwd, bool createPwdFiles = false)
        {
            if (BIOSAdminPasswordUsage != PasswordBIOSAdmin.Usage.None)
            {
                BIOSAdminPassword?.Dispose();
                BIOSAdminPassword = null!;
                if (BIOSAdminPasswordUsage == PasswordBIOSAdmin.Usage.Use)
                {
                    BIOSAdminPassword = new PasswordBIOSAdmin(PasswordBIOSAdmin.Usage.Use, currentPwd, null);
                }
                else if (BIOSAdminPasswordUsage == PasswordBIOSAdmin.Usage.Set)
                {
                    BIOSAdminPassword = new PasswordBIOSAdmin(PasswordBIOSAdmin.Usage.Set, null, newPwd);
                }
                else if (BIOSAdminPasswordUsage == PasswordBIOSAdmin.Usage.Change)
                {
                    BIOSAdminPassword = new PasswordBIOSAdmin(PasswordBIOSAdmin.Usage.Change, currentPwd, newPwd);
                }

                // The folder must exist before the password file is written into it.
                if (createPwdFiles)
                {
                    Directory.CreateDirectory(DownloadFolder);
                    BIOSAdminPassword?.CreatePasswordFile(DownloadFolder, AppParam.IPC);
                }
            }
        }

        protected virtual void OnOk(Window window)
        {
            // Assigning the trimmed value runs OnDownloadFolderChanged again. A folder made only
            // of spaces therefore also disables OK.
            DownloadFolder = DownloadFolder.Trim();
            if (IsBiosAdminCurrentPasswordNeeded || IsBiosAdminNewPasswordNeeded)
            {
                // In silent or noninteractive mode the empty-password check is skipped entirely.
                // The check logs exit code 8201 and returns before the passwords are built, so the
                // dialog stays open.
                if (!Properties.Settings.Default.Silent && !Properties.Settings.Default.Noninteractive)
                {
                    // A null password and a zero-length password both count as empty.
                    var currentPasswordEmpty = BiosAdminCurrentPassword == null || BiosAdminCurrentPassword.Length == 0;
                    var newPasswordEmpty = BiosAdminNewPassword == null || BiosAdminNewPassword.Length == 0;
                    if ((IsBiosAdminCurrentPasswordNeeded && currentPasswordEmpty) || (IsBiosAdminNewPasswordNeeded && newPasswordEmpty))
                    {
                        Logger.Default.WriteLine("Exiting with exit code: {0}", (int)ExitCodeType.FailedToCreateBiosAdminPasswordFile);
                        return;
                    }
                }
            }

            // Password files are not created here because createPwdFiles keeps its false default.
            SetupBiosAdminPasswords(BiosAdminCurrentPassword, BiosAdminNewPassword);
            GoDownload = true;
            // With a null window, GoDownload is still set and the passwords are still built.
            if (window.IsNotNull())
            {
                window.Close();
            }
        }

        protected virtual void OnBrowseDownloadFolder()
        {
            var downloadFolder = FileDialog.GetSaveFolder(Strings.SELECT_DOWNLOAD_FOLDER);
            // An empty result, such as from a cancelled dialog, keeps the current folder.
            if (!string.IsNullOrEmpty(downloadFolder))
            {
                DownloadFolder = downloadFolder;
            }
        }

        /// <summary>
        /// OK is only available while the folder text contains a non-whitespace character.
        /// </summary>
        protected virtual void OnDownloadFolderChanged(string newString) => OkCommandCanExecute = !string.IsNullOrWhiteSpace(newString);

        /// <summary>
        /// Only a change to DownloadAndInstall has an effect. Extract is disabled while install is
        /// checked and enabled again when install is unchecked.
        /// </summary>
        protected virtual void OnDownloadExtractInstallChanged(JobOperation jobOperation)
        {
            if (jobOperation == JobOperation.DownloadAndInstall)
            {
                IsDownloadAndExtractEnabled = !IsDownloadAndInstall;
            }
        }

        public bool BiosPasswordValidationInProgress
        {
            get => _biosPasswordValidationInProgress;
            set => SetProperty(ref _biosPasswordValidationInProgress, value);
        }

        public string BiosPasswordValidationMessage
        {
            get => _biosPasswordValidationMessage;
            set => SetProperty(ref _biosPasswordValidationMessage, value);
        }

        /// <summary>
        /// Typing a new current password clears the previous validation result and any in-progress
        /// flag. Changes to the new password leave them as they are.
        /// </summary>
        protected virtual void OnBiosAdminCurrentPasswordChanged(PasswordTextBox ptb)
        {
            BiosAdminCurrentPassword = ptb.SecurePassword;
            BiosPasswordValidationMessage = string.Empty;
            BiosPasswordValidationInProgress = false;
        }

        protected virtual void OnBiosAdminNewPasswordChanged(PasswordTextBox ptb)
        {
            BiosAdminNewPassword = ptb.SecurePassword;
        }

        public string DownloadFolder
        {
            get => _downloadFolder;
            set
            {
                // OnDownloadFolderChanged runs even when SetProperty finds the value unchanged, so
                // OkCommandCanExecute is always recomputed.
                SetProperty(ref _downloadFolder, value);
                OnDownloadFolderChanged(_downloadFolder);
            }
        }

        public string InstallTip
        {
            get => _installTip;
            private set => SetProperty(ref _installTip, value);
        }

        public bool OkCommandCanExecute
        {
            get => _okCommandCanExecute;
            protected set => SetProperty(ref _okCommandCanExecute, value);
        }

        public bool IsDownloadOnly
        {
            get => _isDownloadOnly;
            set
            {
                SetProperty(ref _isDownloadOnly, value);
                // Unchecking leaves JobOperation unchanged, so another job type that was set
                // earlier stays in effect.
                if (_isDownloadOnly)
                {
                    JobOperation = JobOperation.DownloadOnly;
                }

                OnDownloadExtractInstallChanged(JobOperation.DownloadOnly);
            }
        }

        public bool IsDownloadAndExtract
        {
            get => _isDownloadAndExtract;
            set
            {
                SetProperty(ref _isDownloadAndExtract, value);
                // Unchecking falls back to DownloadOnly only when extract was the active job and
                // download-only is still checked. For example, with both checked, JobOperation is
                // DownloadAndExtract, and unchecking extract makes it DownloadOnly. With
                // download-only unchecked, it stays DownloadAndExtract.
                if (_isDownloadAndExtract)
                {
                    JobOperation = JobOperation.DownloadAndExtract;
                }
                else if (JobOperation == JobOperation.DownloadAndExtract && IsDownloadOnly)
                {
                    JobOperation = JobOperation.DownloadOnly;
                }

                OnDownloadExtractInstallChanged(JobOperation.DownloadAndExtract);
            }
        }

        public bool IsDownloadAndInstall
        {
            get => _isDownloadAndInstall;
            set
            {
                SetProperty(ref _isDownloadAndInstall, value);
                // Checking install sets the job and disables extract through
                // OnDownloadExtractInstallChanged. Unchecking keeps DownloadAndInstall as the job
                // but re-enables extract.
                if (_isDownloadAndInstall)
                {
                    JobOperation = JobOperation.DownloadAndInstall;
                }

                OnDownloadExtractInstallChanged(JobOperation.DownloadAndInstall);
            }
        }

        public bool IsUpdateCva
        {
            get => _isUpdateCva;
            set
            {
                SetProperty(ref _isUpdateCva, value);
                // Unlike the download setters, this one does not call
                // OnDownloadExtractInstallChanged.
                if (_isUpdateCva)
                {
                    JobOperation = JobOperation.UpdateCVA;
                }
            }
        }

        public bool IsCreateDriverPack
        {
            get => _isCreateDriverPack;
            set
            {
                SetProperty(ref _isCreateDriverPack, value);
                // A driver pack is run as a DownloadAndExtract job, so IsCreateDriverPack and
                // IsDownloadAndExtract both produce the same JobOperation.
                if (_isCreateDriverPack)
                {
                    JobOperation = JobOperation.DownloadAndExtract;
                }
            }
        }

        public bool IsDownloadOnlyEnabled
        {
            get => _isDownloadOnlyEnabled;
            protected set => SetProperty(ref _isDownloadOnlyEnabled, value);
        }

        public bool IsDownloadAndExtractEnabled
        {
            get => _isDownloadAndExtractEnabled;
            protected set => SetProperty(ref _isDownloadAndExtractEnabled, value);
        }

        public bool IsDownloadAndInstallEnabled
        {
            get => _isDownloadAndInstallEnabled;
            protected set
            {
                SetProperty(ref _isDownloadAndInstallEnabled, value);
                // Enabled shows the tooltip set in the constructor; disabled, as when Initialize
                // is passed allowInstall false, shows the alternative tooltip.
                InstallTip = _isDownloadAndInstallEnabled ? Strings.INSTALL_SOFTPAQS_SSM_TOOLTIP : Strings.INSTALL_SOFTPAQS_TOOLTIP2;
            }
        }

        public bool IsCreateDriverPackEnabled
        {
            get => _isCreateDriverPackEnabled;
            protected set => SetProperty(ref _isCreateDriverPackEnabled, value);
        }

        public bool IsBiosPasswordNeeded
        {
            // True whenever the usage is anything other than None, or whatever the second
            // Initialize overload passes in.
            get => _isBiosPasswordNeeded;
            private set => SetProperty(ref _isBiosPasswordNeeded, value);
        }

        public bool IsBiosAdminCurrentPasswordNeeded
        {
            get => _isBiosAdminCurrentPasswordNeeded;
            private set => SetProperty(ref _isBiosAdminCurrentPasswordNeeded, value);
        }

        public bool IsBiosAdminNewPasswordNeeded
        {
            get => _isBiosAdminNewPasswordNeeded;
            private set => SetProperty(ref _isBiosAdminNewPasswordNeeded, value);
        }
    }
}
