using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Tells whether the product list being edited differs from the saved one ("true" or "false").
    /// </summary>
    public class EditableProductsListHasChangedMessage : ValueChangedMessage<string>
    {
        public EditableProductsListHasChangedMessage(string value) : base(value)
        {
        }
    }
}
