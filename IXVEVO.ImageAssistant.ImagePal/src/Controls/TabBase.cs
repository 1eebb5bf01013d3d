/*
 * Gives a closeable tab a settable handler, with routed-event shape, for exporting to CSV.
 */
using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    public class TabBase : CloseableTabItem
    {
        public delegate void ExportToCSV(object sender, RoutedEventArgs e);

        public TabBase.ExportToCSV ExportToCSVMethod { get; set; }
    }
}
