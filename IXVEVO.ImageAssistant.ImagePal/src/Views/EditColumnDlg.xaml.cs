using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for EditColumnDlg.xaml: shows or hides the named columns of the result
    /// grid that has the keyboard focus when the dialog is asked for.
    /// </summary>
    public partial class EditColumnDlg : Window
    {
        private EditColumnDlg(DataGrid dataGrid)
        {
            InitializeComponent();
            btOk.Content = Strings.OK;
            lbColumns.ItemsSource = dataGrid?.Columns.Where(c => c.Header is string).ToList();
        }

        /// <summary>
        /// A new dialog over the focused grid (a window cannot be shown again once closed).
        /// </summary>
        public static EditColumnDlg GetInstance()
        {
            var element = Keyboard.FocusedElement as DependencyObject;
            while (element != null && element is not DataGrid)
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }

            return new EditColumnDlg(element as DataGrid);
        }
    }
}
