using System.Reflection;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for AboutDlg.xaml: the program's name, version and copyright.
    /// </summary>
    public partial class AboutDlg : Window
    {
        public AboutDlg()
        {
            InitializeComponent();

            var assembly = Assembly.GetExecutingAssembly();
            Title = tbTitle.Text = Strings.APP_TITLE;
            tbVersion.Text = string.Format(Strings.VERSION_FMT, assembly.GetName().Version);
            tbCopyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
            btOk.Content = Strings.OK;
        }
    }
}
