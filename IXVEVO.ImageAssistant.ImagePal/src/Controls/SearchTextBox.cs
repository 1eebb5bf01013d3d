using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Text box the product search is typed into.
    /// </summary>
    public class SearchTextBox : TextBox
    {
    }
}
