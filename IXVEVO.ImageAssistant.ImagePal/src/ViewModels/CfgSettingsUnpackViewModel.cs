/*
 * Keeps an editable copy of the unpack folder and unpack option from the application settings for
 * the settings dialog. The constructor loads the copy from Settings.Default through Revert. The
 * dialog's notify message then either writes the copy back on Save or reloads it on Revert. Until
 * then the bound properties change only the copy. Restore defaults and Browse go through the
 * properties, so the view is notified of their changes.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View Model for the Unpack (extract) settings: the folder SoftPaqs are extracted to (empty:
    /// beside their download) and the unpack option.
    /// </summary>
    public class CfgSettingsUnpackViewModel : ObservableRecipient
    {
        private string _UnpackFolder;
        private uint _UnpackOption;

        public ICommand RestoreDefaults { get; private set; }

        public ICommand Browse { get; private set; }

        public CfgSettingsUnpackViewModel()
        {
            RestoreDefaults = new RelayCommand(OnRestoreDefaults);
            Browse = new RelayCommand(OnBrowse);
            Revert();
            // OK and Cancel of the settings dialog apply to every tab at once.
            Messenger.Register<CfgSettingsNotifyActionMessage>(this, OnNotify);
        }

        private void OnNotify(object recipient, CfgSettingsNotifyActionMessage message)
        {
            switch (message.Value)
            {
                case CfgSettingsMainViewModel.NotifyAction.Save:
                    // Save only assigns the values to Settings.Default; nothing here calls its
                    // Save method.
                    Settings.Default.UnpackFolder = _UnpackFolder;
                    Settings.Default.UnpackOption = _UnpackOption;
                    break;
                case CfgSettingsMainViewModel.NotifyAction.Revert:
                    Revert();
                    break;
            }
        }

        private void Revert()
        {
            _UnpackFolder = Settings.Default.UnpackFolder;
            _UnpackOption = Settings.Default.UnpackOption;
        }

        private void OnRestoreDefaults()
        {
            // The defaults are read as strings from the settings' property metadata, so the option
            // is parsed back to uint; a default that is not an unsigned number throws
            // FormatException.
            UnpackFolder = Settings.Default.Properties["UnpackFolder"].DefaultValue.ToString();
            UnpackOption = uint.Parse(Settings.Default.Properties["UnpackOption"].DefaultValue.ToString());
        }

        private void OnBrowse()
        {
            string folder = FileDialog.GetSaveFolder("Unpack Folder");
            // A null or empty result from the folder dialog leaves the current folder as it is.
            if (!string.IsNullOrEmpty(folder))
            {
                UnpackFolder = folder;
            }
        }

        public string UnpackFolder
        {
            get => _UnpackFolder;
            set => SetProperty(ref _UnpackFolder, value);
        }

        public uint UnpackOption
        {
            get => _UnpackOption;
            set => SetProperty(ref _UnpackOption, value);
        }
    }
}
