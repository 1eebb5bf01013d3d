using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// The Advisories tab: its grid shows the advisories table's view the workflow hands it
    /// (WorkFlowCtrl.UpdateCompareFilterViews).
    /// </summary>
    public partial class TabAdvisories : UserControl
    {
        public TabAdvisories()
        {
            InitializeComponent();
        }
    }
}
