using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Tab item the result tabs derive from.
    /// </summary>
    public class CloseableTabItem : TabItem
    {
    }
}
