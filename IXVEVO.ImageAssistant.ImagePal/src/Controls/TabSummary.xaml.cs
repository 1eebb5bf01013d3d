using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// The Summary tab of Analyze Image: the fields and BIOS settings commands of
    /// SummaryAnalyzeImageViewModel.
    /// </summary>
    public partial class TabSummary : UserControl
    {
        public TabSummary()
        {
            InitializeComponent();
        }
    }
}
