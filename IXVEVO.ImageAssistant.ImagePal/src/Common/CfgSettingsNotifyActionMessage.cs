/*
 * Wraps a CfgSettingsMainViewModel.NotifyAction in a CommunityToolkit ValueChangedMessage, and the
 * constructor only passes that value to the base class.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class CfgSettingsNotifyActionMessage : ValueChangedMessage<CfgSettingsMainViewModel.NotifyAction>
    {
        public CfgSettingsNotifyActionMessage(CfgSettingsMainViewModel.NotifyAction value) : base(value)
        {
        }
    }
}
