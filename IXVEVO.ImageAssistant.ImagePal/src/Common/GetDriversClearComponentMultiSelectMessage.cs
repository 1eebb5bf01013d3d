using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Asks the component list to clear its multi-selection in the driver pack screen.
    /// </summary>
    public class GetDriversClearComponentMultiSelectMessage : ValueChangedMessage<string>
    {
        public GetDriversClearComponentMultiSelectMessage(string value) : base(value)
        {
        }
    }
}
