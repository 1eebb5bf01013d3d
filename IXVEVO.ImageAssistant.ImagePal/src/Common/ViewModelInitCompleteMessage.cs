/*
 * A message type whose only payload is a settable sender reference.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class ViewModelInitCompleteMessage
    {
        public object sender { get; set; }
    }
}
