/*
 * Wraps a string in a CommunityToolkit ValueChangedMessage, and the constructor only passes that
 * string to the base class.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class DownloadSoftPaqsEditMyProductsListButtonPressedMessage : ValueChangedMessage<string>
    {
        public DownloadSoftPaqsEditMyProductsListButtonPressedMessage(string value) : base(value)
        {
        }
    }
}
