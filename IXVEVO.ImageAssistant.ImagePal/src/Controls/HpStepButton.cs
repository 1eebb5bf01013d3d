using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Button of one numbered step on the Create Driver Pack screen.
    /// </summary>
    public class HpStepButton : Button
    {
    }
}
