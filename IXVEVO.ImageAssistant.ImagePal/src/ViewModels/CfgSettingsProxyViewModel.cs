/*
 * Holds editable copies of the proxy settings for the configuration dialog and writes them to
 * Settings.Default only when a Save notification arrives. The constructor loads the fields with
 * Revert, then registers for CfgSettingsNotifyActionMessage, which routes Save and Revert here.
 * The password arrives from the view's PasswordBox as a SecureString and is encrypted through
 * ProtectedString only when it was changed, so an untouched stored value is not rewritten. Edits
 * to the URL or port rebroadcast a SetSaveableMessage so the main dialog can update its
 * IsSaveable.
 */
using System;
using System.Security;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.CfgSettings;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View Model for Proxy Settings
    /// </summary>
    public class CfgSettingsProxyViewModel : ObservableRecipient
    {
        #region -  fields  -

        private string _ProxyURL;
        private string _ProxyPort;
        private string _ProxyUser;
        private SecureString _ProxyPassword;
        private string _ProxyDomain;

        /// <summary>
        /// Set by the ProxyPassword setter and not cleared anywhere in this class; Save and Revert
        /// use it to decide whether the stored password is written or decrypted.
        /// </summary>
        private bool _PasswordChanged;

        #endregion

        #region - Properties -

        /// <summary>
        /// Restore Default Action
        /// </summary>
        public ICommand RestoreDefaults { get; private set; }

        public ICommand PasswordChanged { get; private set; }

        #endregion

        #region -  constructor  -

        public CfgSettingsProxyViewModel()
        {
            RestoreDefaults = new RelayCommand<PasswordBox>(OnRestoreDefaults);
            PasswordChanged = new RelayCommand<PasswordBox>(OnPasswordChanged);

            Revert();

            Messenger.Register<CfgSettingsNotifyActionMessage>(this, OnNotify);
        }
        #endregion

        #region -  methods  -

        /// <summary>
        /// Turns the port text into the stored number. Null, empty or unparsable text, or a number
        /// outside int range such as 99999999999, gives 0.
        /// </summary>
        private uint PortToUInt(string str)
        {
            int portVal = 0;
            if (!string.IsNullOrEmpty(str))
                int.TryParse(str, out portVal);
            return (uint)portVal;
        }
        /// <summary>
        /// Save settings
        /// </summary>
        private void Save()
        {

            // Text values are trimmed only when stored; the fields keep the input as typed.
            Settings.Default.ProxyURL = _ProxyURL.Trim();
            Settings.Default.ProxyPort = PortToUInt(_ProxyPort);
            Settings.Default.ProxyUser = _ProxyUser.Trim();
            if (_PasswordChanged)
            {
                // Clearing first means an emptied password box removes the stored password instead
                // of keeping the old ciphertext.
                Settings.Default.ProxyPassword = string.Empty;
                if(_ProxyPassword.Length >  0)              
                {
                    Settings.Default.ProxyPassword = ProtectedString.Encrypt(_ProxyPassword);
                }
            }
            Settings.Default.ProxyDomain = _ProxyDomain.Trim();

        }

        /// <summary>
        /// Revert settings
        /// </summary>
        private void Revert()
        {
            _ProxyURL = Settings.Default.ProxyURL;
            _ProxyPort = Settings.Default.ProxyPort.ToString();
            _ProxyUser = Settings.Default.ProxyUser;

            // The password starts empty and is decrypted only when _PasswordChanged is set. On
            // first load the field is therefore an empty SecureString even if a password is
            // stored, and Save then leaves that stored password alone because the flag is still
            // false.
            _ProxyPassword = new SecureString();
            if (_PasswordChanged && !string.IsNullOrEmpty(Settings.Default.ProxyPassword))
            {
                _ProxyPassword = ProtectedString.Decrypt(Settings.Default.ProxyPassword);
            }

            _ProxyDomain = Settings.Default.ProxyDomain;

            // Reports the saveability of the reloaded values so the main dialog's IsSaveable
            // matches them.
            Messenger.Send(new CfgSettingsMainViewModel.SetSaveableMessage(IsSaveable));

        }

        /// <summary>
        /// Restore default proxy settings
        /// </summary>
        private void OnRestoreDefaults(PasswordBox pb)
        {
            Settings settings = Properties.Settings.Default;
            // Each default is the declared DefaultValue of the named setting. Assigning through
            // the properties raises notifications, and ProxyURL and ProxyPort also rebroadcast
            // saveability.
            ProxyURL = settings.Properties["ProxyURL"].DefaultValue.ToString();
            ProxyPort = settings.Properties["ProxyPort"].DefaultValue.ToString();
            ProxyUser = settings.Properties["ProxyUser"].DefaultValue.ToString();
            // Assigning ProxyPassword sets _PasswordChanged, so a following Save clears the stored
            // password. The PasswordBox itself is emptied directly on the next line.
            ProxyPassword = new SecureString();
            pb.Password = string.Empty;
            ProxyDomain = settings.Properties["ProxyDomain"].DefaultValue.ToString();
        }

        /// <summary>
        ///  Handle Notify Event
        /// </summary>
        private void OnNotify(object recipient, CfgSettingsNotifyActionMessage notifyActionMessage)
        {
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
                // SecurePassword hands over the box's current content, and the setter marks the
                // password as changed.
                ProxyPassword = pb.SecurePassword;
            }
        }


        #endregion


        #region  - properties -
        public string ProxyURL
        {
            get {  return _ProxyURL; }
            set
            {
                SetProperty(ref _ProxyURL, value);
                // Every URL or port assignment rebroadcasts saveability to the main dialog.
                Messenger.Send(new CfgSettingsMainViewModel.SetSaveableMessage(IsSaveable));
            }
        }

        public string ProxyPort
        {
            get
            {
                return _ProxyPort;
            }
            set
            {
                SetProperty(ref _ProxyPort, value);
                Messenger.Send(new CfgSettingsMainViewModel.SetSaveableMessage(IsSaveable));
            }
        }

        public string ProxyUser
        {
            get { return _ProxyUser; }
            set
            {
                // User and domain do not affect IsSaveable, so their setters send no message.
                SetProperty(ref _ProxyUser, value);
            }
        }

        private bool IsSaveable
        {
            get
            {
                // Saveable when no proxy URL is given, or when the port text is neither "0" nor
                // empty. Example: URL "proxy" with port "0" is not saveable, while an empty URL
                // with port "0" is. Text such as "abc" counts as saveable, yet PortToUInt later
                // stores it as 0.
                return ((ProxyURL.Length == 0) || ((ProxyPort != "0" && ProxyPort != "")));
            }
        }
        public SecureString ProxyPassword
        {
            get { return _ProxyPassword; }
            set
            {
                _PasswordChanged = true;
                SetProperty(ref _ProxyPassword, value);
            }
        }

        public string ProxyDomain
        {
            get { return _ProxyDomain; }
            set
            {
                SetProperty(ref _ProxyDomain, value);
            }
        }
        #endregion
    }
}
