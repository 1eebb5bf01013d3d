/*
 * Edits the download-server settings for the configuration dialog: server URL, user, password,
 * chosen server option and logon type. Values live in fields that Revert loads from
 * Settings.Default in the constructor. A registered CfgSettingsNotifyActionMessage handler either
 * writes them back through Save or reloads them through Revert. Three boolean properties act as
 * one choice over ServerOption, and the Show* properties turn that choice and the logon type into
 * Visibility values, so the setters raise notifications for the Show* properties. The password
 * comes from the view's PasswordBox and is encrypted through ProtectedString only when changed.
 */
using System.Collections.Generic;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.CfgSettings;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View Model of Server Settings
    /// </summary>
    public class CfgSettingsServerViewModel : ObservableRecipient
    {
        #region -  fields  -

        private string _DownloadURL;
        private string _DownloadUser;
        private SecureString _DownloadPass;
        private ServerOption _ServerOption;
        private LogonType _LogonType;

        /// <summary>
        /// Set by the DownloadPass setter and not cleared anywhere in this class; Save writes and
        /// Revert decrypts the stored password only while it is set.
        /// </summary>
        private bool _PasswordChanged;
        #endregion

        #region -  constructors  - 
        /// <summary>
        ///  Constructor for Server tab
        /// </summary>
        public CfgSettingsServerViewModel()
        {
            RestoreDefaults = new RelayCommand<PasswordBox>(OnRestoreDefaults);
            PasswordChanged = new RelayCommand<PasswordBox>(OnPasswordChanged);

            Revert();

            Messenger.Register<CfgSettingsNotifyActionMessage>(this, OnNotify);
        }
        #endregion

        #region - properties -
        /// <summary>
        /// Restore default values
        /// </summary>
        public ICommand RestoreDefaults { get; private set; }

        public ICommand PasswordChanged { get; private set; }

        /// <summary>
        /// Returns the shared static caption map, so every instance gives the same dictionary, with
        /// one entry for Anonymous and one for Normal.
        /// </summary>
        public Dictionary<LogonType, string> LogonTypeCaptions
        {
            get
            {
                return _LogonTypeMapping;
            }
        }
        #endregion 

        #region -  methods  -
        /// <summary>
        /// Save settings
        /// </summary>
        private void Save()
        {

            // URL and user are trimmed only when stored; the fields keep the text as typed.
            Settings.Default.DownloadURL = _DownloadURL.Trim();
            Settings.Default.DownloadUser = _DownloadUser.Trim();
            if (_PasswordChanged)
            {
                // Clearing first lets an emptied password remove the stored value; a non-empty one
                // replaces it with new ciphertext.
                Settings.Default.DownloadPass = string.Empty;
                if (_DownloadPass.Length > 0)
                {
                    Settings.Default.DownloadPass = ProtectedString.Encrypt(_DownloadPass);
                }
            }
            // Both enums are stored as unsigned numbers and cast back in Revert.
            Settings.Default.ServerOption = (uint)_ServerOption;
            Settings.Default.LogonType = (uint)_LogonType;
        }
        /// <summary>
        /// Revert settings
        /// </summary>
        private void Revert()
        {
            _DownloadURL = Settings.Default.DownloadURL;
            _DownloadUser = Settings.Default.DownloadUser;

            // The password field starts empty and is decrypted from storage only while
            // _PasswordChanged is set. On first load it stays empty, and Save then keeps the
            // stored ciphertext untouched.
            _DownloadPass = new SecureString();
            if (_PasswordChanged && !string.IsNullOrEmpty(Settings.Default.DownloadPass))
            {
                _DownloadPass = ProtectedString.Decrypt(Settings.Default.DownloadPass);
            }

            // These casts keep whatever number is stored. A value matching none of the three
            // options leaves all three option properties false and ShowCustomSettings visible.
            _ServerOption = (ServerOption)Settings.Default.ServerOption;
            _LogonType = (LogonType)Settings.Default.LogonType;
        }

        /// <summary>
        /// Restore default server settings
        /// </summary>
        private void OnRestoreDefaults(PasswordBox pb)
        {
            Settings settings = Properties.Settings.Default;
            // URL and user defaults come from the settings' declared DefaultValue. The server
            // option and logon type defaults are fixed here as ServerOptionHP and Anonymous, which
            // collapses the custom settings, logon type and credential areas.
            DownloadURL = settings.Properties["DownloadURL"].DefaultValue.ToString();
            DownloadUser = settings.Properties["DownloadUser"].DefaultValue.ToString();
            // Assigning DownloadPass marks the password as changed, so the next Save removes the
            // stored password.
            DownloadPass = new SecureString();
            pb.Password = string.Empty;
            ServerOptionHP = true;
            LogonType = LogonType.Anonymous;
        }
        /// <summary>
        ///  Handle Notify Event
        /// </summary>
        private void OnNotify(object recipient, CfgSettingsNotifyActionMessage notifyActionMessage)
        {
            // Other NotifyAction values are ignored.
            switch (notifyActionMessage.Value)
            {
                case CfgSettingsMainViewModel.NotifyAction.Save:
                    Save();
                    break;
                case CfgSettingsMainViewModel.NotifyAction.Revert:
                    Revert();
                    break;
            }
        }

        private void OnPasswordChanged(PasswordBox pb)
        {
            if (pb != null)
            {
                // The setter sets _PasswordChanged before storing the new SecureString.
                DownloadPass = pb.SecurePassword;
            }
        }
        #endregion

        #region - properties - 

        // Download Server URL
        public string DownloadURL
        {
            get { return _DownloadURL; }
            set
            {
                // URL and user edits affect no visibility property, so these setters send nothing
                // beyond their own change.
                SetProperty(ref _DownloadURL, value);
            }
        }

        // Download Server User Account
        public string DownloadUser
        {
            get { return _DownloadUser; }
            set
            {
                SetProperty(ref _DownloadUser, value);
            }
        }

        public SecureString DownloadPass
        {
            get { return _DownloadPass; }
            set
            {
                _PasswordChanged = true;
                SetProperty(ref _DownloadPass, value);
            }
        }

        public bool ServerOptionHP
        {
            get
            {
                return _ServerOption == ServerOption.HPFTPSite;
            }
            set
            {
                // Only true is acted on, so the three options behave as one choice; a false
                // assignment leaves _ServerOption unchanged.
                if (value)
                {
                    _ServerOption = ServerOption.HPFTPSite;
                    // ShowCustomSettings and ShowLogonType are derived from _ServerOption, so they
                    // are raised together with the option that changed.
                    OnPropertyChanged("ServerOptionHP");
                    OnPropertyChanged("ShowCustomSettings");
                    OnPropertyChanged("ShowLogonType");
                    OnPropertyChanged("ShowUserCredential");
                }
            }
        }

        public bool ServerOptionCustom
        {
            get
            {
                return _ServerOption == ServerOption.CustomServer;
            }
            set
            {
                if (value)
                {
                    _ServerOption = ServerOption.CustomServer;
                    OnPropertyChanged("ServerOptionCustom");
                    OnPropertyChanged("ShowCustomSettings");
                    OnPropertyChanged("ShowLogonType");
                    OnPropertyChanged("ShowUserCredential");
                }
            }
        }

        public bool ServerOptionFileShare
        {
            get
            {
                return _ServerOption == ServerOption.FileShareServer;
            }
            set
            {
                if (value)
                {
                    _ServerOption = ServerOption.FileShareServer;
                    OnPropertyChanged("ServerOptionFileShare");
                    OnPropertyChanged("ShowCustomSettings");
                    OnPropertyChanged("ShowLogonType");
                    OnPropertyChanged("ShowUserCredential");
                }
            }
        }

        public LogonType LogonType
        {
            get
            {
                return _LogonType;
            }
            set
            {
                // ShowUserCredential reads _LogonType, so it is raised after the field changes.
                SetProperty(ref _LogonType, value);
                OnPropertyChanged("ShowUserCredential");
            }
        }

        public Visibility ShowUserCredential
        {
            get
            {
                // Credentials show only for Normal logon; Anonymous or any other value collapses
                // them, whatever server option is chosen.
                if (_LogonType == LogonType.Normal)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility ShowLogonType
        {
            get
            {
                // The logon type choice is visible only for CustomServer; HPFTPSite and
                // FileShareServer collapse it.
                if (_ServerOption == ServerOption.CustomServer)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility ShowCustomSettings
        {
            get
            {
                // Custom settings are hidden only for HPFTPSite; CustomServer, FileShareServer and
                // any unmatched stored value show them.
                if (_ServerOption == ServerOption.HPFTPSite)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Static, so all instances share these two captions; a LogonType without an entry has no
        /// caption in the map.
        /// </summary>
        private static readonly Dictionary<LogonType, string> _LogonTypeMapping = new Dictionary<LogonType, string>()
        {
            { LogonType.Anonymous, Strings.ANONYMOUS},
            { LogonType.Normal,Strings.LOGON_TYPE_NORMAL },
        };
        #endregion
        
    }
}
