/*
 * Wraps a string in a CommunityToolkit ValueChangedMessage, which receivers read through the
 * inherited Value property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class CfgSettingsDownloadFolderPreviewMessage : ValueChangedMessage<string>
    {
        public CfgSettingsDownloadFolderPreviewMessage(string value) : base(value)
        {
        }
    }
}
