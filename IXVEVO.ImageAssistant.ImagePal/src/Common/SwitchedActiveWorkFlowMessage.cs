using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Tells the view models that the active workflow changed; the value is the sender.
    /// </summary>
    public class SwitchedActiveWorkFlowMessage : ValueChangedMessage<object>
    {
        public SwitchedActiveWorkFlowMessage(object sender) : base(sender)
        {
        }
    }
}
