/*
 * Wraps a string in a CommunityToolkit ValueChangedMessage, and as an internal class it is usable
 * only within this assembly.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    internal class CloseMyProductListWindowMessage : ValueChangedMessage<string>
    {
        public CloseMyProductListWindowMessage(string value) : base(value)
        {
        }
    }
}
