using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View Model for the Thread settings: how many SoftPaqs are downloaded at the same time.
    /// </summary>
    public class CfgSettingsThreadViewModel : ObservableRecipient
    {
        private uint _MaxDownloadNum;

        public ICommand RestoreDefaults { get; private set; }

        public CfgSettingsThreadViewModel()
        {
            RestoreDefaults = new RelayCommand(() => MaxDownloadNum = uint.Parse(Settings.Default.Properties["MaxDownloadNum"].DefaultValue.ToString()));
            _MaxDownloadNum = Settings.Default.MaxDownloadNum;
            Messenger.Register<CfgSettingsNotifyActionMessage>(this, OnNotify);
        }

        private void OnNotify(object recipient, CfgSettingsNotifyActionMessage message)
        {
            switch (message.Value)
            {
                case CfgSettingsMainViewModel.NotifyAction.Save:
                    Settings.Default.MaxDownloadNum = _MaxDownloadNum;
                    break;
                case CfgSettingsMainViewModel.NotifyAction.Revert:
                    MaxDownloadNum = Settings.Default.MaxDownloadNum;
                    break;
            }
        }

        /// <summary>
        /// At least 1: with 0 the download job would wait for a free download for ever.
        /// </summary>
        public uint MaxDownloadNum
        {
            get => _MaxDownloadNum;
            set => SetProperty(ref _MaxDownloadNum, value < 1 ? 1 : value);
        }
    }
}
