namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Asks the tab showing the sender view model to select that view model's item.
    /// </summary>
    public class ViewModelSelectItemMessage
    {
        public ViewModelSelectItemMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
