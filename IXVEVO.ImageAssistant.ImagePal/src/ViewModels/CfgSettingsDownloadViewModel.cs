/*
 * Edits the download-folder settings for one tab of the configuration dialog, keeping working
 * copies of three values in fields until told to persist or discard them. The constructor builds
 * the commands, loads the fields from Settings.Default through Revert, and then registers for
 * CfgSettingsNotifyActionMessage. That message's Save or Revert value decides whether the fields
 * are written back or reloaded. Property setters change the fields from the view, raise change
 * notifications and broadcast folder or preview messages so other recipients can follow the edits.
 * DownloadFolderPreview and PreviewText derive the displayed path from the current fields.
 */
using System.IO;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using static IXVEVO.ImageAssistant.ImagePal.Common.CfgSettings;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View Model for Download Settings
    /// </summary>
    public class CfgSettingsDownloadViewModel : ObservableRecipient
    {
        #region -  fields  -

        /// <summary>
        /// Working copies of the persisted settings; Settings.Default.DownloadFolder and the other
        /// two stored values are read only by Revert and written only by Save.
        /// </summary>
        private string _DownloadFolder;
        private DownloadOption _DownloadOption;
        private bool _DownloadFolderAppendProductName;

        #endregion


        #region - Propertis -

        /// <summary>
        /// Restore Default Action
        /// </summary>
        public ICommand RestoreDefaults { get; private set; }

        public ICommand Browse { get; private set; }

        #endregion

        #region -  constructor  -

        public CfgSettingsDownloadViewModel()
        {
            RestoreDefaults = new RelayCommand(OnRestoreDefaults);
            Browse = new RelayCommand(OnBrowse);

            // Revert runs before registration, so the fields already hold the stored settings
            // before any notify message can arrive.
            Revert();

            Messenger.Register<CfgSettingsNotifyActionMessage>(this, OnNotify);
        }
        #endregion

        #region -  methods  -
        /// <summary>
        ///  Handle Notify Event
        /// </summary>
        private void OnNotify(object recipient, CfgSettingsNotifyActionMessage message)
        {
            // Only the two NotifyAction values are handled; any other value leaves the fields as
            // they are.
            switch (message.Value)
            {
                case CfgSettingsMainViewModel.NotifyAction.Save:
                    Save();
                    break;
                case CfgSettingsMainViewModel.NotifyAction.Revert:
                    Revert();
                    break;
            }
        }

        /// <summary>
        /// Save settings
        /// </summary>
        private void Save()
        {
            Settings.Default.DownloadFolder = _DownloadFolder;
            // The option is stored as its unsigned number, the same form Revert casts back to
            // DownloadOption.
            Settings.Default.DownloadOption = (uint) _DownloadOption;
            Settings.Default.DownloadFolderAppendProductName = _DownloadFolderAppendProductName;

        }

        /// <summary>
        /// Revert settings
        /// </summary>
        private void Revert()
        {
            _DownloadFolder = Settings.Default.DownloadFolder;
            _DownloadOption = (DownloadOption) Settings.Default.DownloadOption;
            // Clamps any stored number beyond SeparateFoldersByNames back to SingleFolder, so an
            // out-of-range value selects an option that has a matching boolean property.
            if(_DownloadOption > DownloadOption.SeparateFoldersByNames)
            {
                _DownloadOption = DownloadOption.SingleFolder;
            }
            _DownloadFolderAppendProductName = Settings.Default.DownloadFolderAppendProductName;

        }

        /// <summary>
        /// Restore default download settings
        /// </summary>
        private void OnRestoreDefaults()
        {
            // The default comes from the setting's declared DefaultValue rather than the user's
            // stored folder. Assigning through the properties rather than the fields sends the
            // change notifications and messages.
            DownloadFolder = Properties.Settings.Default.Properties["DownloadFolder"].DefaultValue.ToString();
            DownloadOptionSingleFolder = true;
            DownloadFolderAppendProductName = false;

        }
        /// <summary>
        /// Browse local root folder clicked action
        /// </summary>
        private void OnBrowse()
        {
            // A null or empty result, as when the dialog is dismissed, keeps the current folder.
            string folder = FileDialog.GetSaveFolder("Download Folder");
            if (!string.IsNullOrEmpty(folder))
            {
                DownloadFolder = folder;
            }
        }
        #endregion

        #region  - properties -
        /// <summary>
        /// The path of the Download folder based on the preferences selected.
        /// </summary>
        public string DownloadFolderPreview
        {
            get
            {
                // Example: with folder C:\Data, the append flag set and SeparateFoldersByNames
                // chosen, the result is C:\Data\Product Name followed by the Strings.SOFTPAQ_NAME
                // segment. With neither, it is just C:\Data.
                string path = _DownloadFolder;
                if (_DownloadFolderAppendProductName)
                {
                    path = Path.Combine(path, "Product Name");
                }
                if (_DownloadOption == DownloadOption.SeparateFoldersByNames)
                {
                    path = Path.Combine(path, Strings.SOFTPAQ_NAME);
                }

                return path;
            }
        }

        public string DownloadFolder
        {
            get
            {
                return _DownloadFolder;
            }
            set
            {
                // SetProperty raises DownloadFolder's own change only when the value differs, but
                // the message and the PreviewText notification below go out on every assignment,
                // even an unchanged one.
                SetProperty(ref _DownloadFolder, value);

                Messenger.Send(new DownloadFolderChangeMessage(_DownloadFolder));

                OnPropertyChanged("PreviewText");
            }
        }

        public bool DownloadOptionSingleFolder
        {
            get
            {
                return _DownloadOption == DownloadOption.SingleFolder;
            }
            set
            {
                // Only a true assignment changes _DownloadOption; false is ignored, so clearing
                // this flag never selects the other option by itself.
                if (value)
                {
                    _DownloadOption = DownloadOption.SingleFolder;
                    OnPropertyChanged("DownloadOptionSingleFolder");

                    // The preview message carries the path computed from the already-updated
                    // field, so the field must be set before this send.
                    Messenger.Send(new CfgSettingsDownloadFolderPreviewMessage(DownloadFolderPreview));
                    OnPropertyChanged("PreviewText");
                }
            }
        }

        public bool DownloadOptionSeparateFoldersByNames
        {
            get
            {
                return _DownloadOption == DownloadOption.SeparateFoldersByNames;
            }
            set
            {
                if (value)
                {
                    _DownloadOption = DownloadOption.SeparateFoldersByNames;
                    OnPropertyChanged("DownloadOptionSeparateFoldersByNames");

                    Messenger.Send(new CfgSettingsDownloadFolderPreviewMessage(DownloadFolderPreview));
                    OnPropertyChanged("PreviewText");
                }
            }
        }

        public bool DownloadFolderAppendProductName
        {
            get { return _DownloadFolderAppendProductName; }
            set
            {
                // The preview is sent after SetProperty so it reflects the new flag value.
                SetProperty(ref _DownloadFolderAppendProductName, value);

                Messenger.Send(new CfgSettingsDownloadFolderPreviewMessage(DownloadFolderPreview));
                OnPropertyChanged("PreviewText");
            }
        }

        public string PreviewText
        {
            get
            {
                // Appends a fixed sample file name to DownloadFolderPreview for display; nothing
                // else uses this value here.
                return Path.Combine(DownloadFolderPreview, "spXXXXX.exe");
            }
        }
        #endregion
    }
}
