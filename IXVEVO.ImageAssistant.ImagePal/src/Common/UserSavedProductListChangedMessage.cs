using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Sent when the user saved a changed product list.
    /// </summary>
    public class UserSavedProductListChangedMessage : ValueChangedMessage<string>
    {
        public UserSavedProductListChangedMessage(string value) : base(value)
        {
        }
    }
}
