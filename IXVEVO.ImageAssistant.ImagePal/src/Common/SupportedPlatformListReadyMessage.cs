using CommunityToolkit.Mvvm.Messaging.Messages;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Sent when the list of supported platforms has been downloaded and read.
    /// </summary>
    public class SupportedPlatformListReadyMessage : ValueChangedMessage<SupportedPlatforms.Platform[]>
    {
        public SupportedPlatformListReadyMessage(SupportedPlatforms.Platform[] platforms) : base(platforms)
        {
        }
    }
}
