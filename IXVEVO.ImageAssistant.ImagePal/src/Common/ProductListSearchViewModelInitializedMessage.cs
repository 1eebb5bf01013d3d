using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Sent when the product search list has been filled from the supported platforms.
    /// </summary>
    public class ProductListSearchViewModelInitializedMessage : ValueChangedMessage<string>
    {
        public ProductListSearchViewModelInitializedMessage(string value) : base(value)
        {
        }
    }
}
