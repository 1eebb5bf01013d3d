using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for CfgSettingsMainWindow.xaml: the settings dialog (Download, Proxy,
    /// Server, Unpack and Thread tabs, each over its own view model from the locator).
    /// </summary>
    public partial class CfgSettingsMainWindow : Window
    {
        public CfgSettingsMainWindow()
        {
            InitializeComponent();
        }
    }
}
