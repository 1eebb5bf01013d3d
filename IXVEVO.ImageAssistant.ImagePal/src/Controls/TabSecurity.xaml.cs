using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// The Security tab: its grid shows the security results table's view the workflow hands it
    /// (WorkFlowCtrl.UpdateCompareFilterViews).
    /// </summary>
    public partial class TabSecurity : UserControl
    {
        public TabSecurity()
        {
            InitializeComponent();
        }
    }
}
