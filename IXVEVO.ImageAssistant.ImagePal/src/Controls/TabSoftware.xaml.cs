/*
 * Brings the software tab to the front and highlights the chosen row when a SoftwareViewModel
 * announces a selection. The constructor subscribes to ViewModelSelectItemMessage through the
 * weak-reference messenger. The handler turns on all four compare-filter categories of the current
 * workflow and refreshes its views. It then finds the grid item that wraps the selected DataRow,
 * selects it and scrolls to it. Last, it selects the control's parent, which must be a TabItem.
 */
using System.Data;
using System.Windows.Controls;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Interaction logic for TabSoftware.xaml
    /// </summary>
    public partial class TabSoftware : UserControl
    {
        public TabSoftware()
        {
            InitializeComponent();

            // Register a message in some module
            WeakReferenceMessenger.Default.Register<ViewModelSelectItemMessage>(this, this.OnSelectItem);
        }

        /// <summary>
        /// Messages from any other sender type are ignored.
        /// </summary>
        private void OnSelectItem(object recipient, ViewModelSelectItemMessage message)
        {
            ViewModelLocator vml = ViewModelLocator.Locator;
            if (message.Sender is SoftwareViewModel svm)
            {
                DataRow selectItem = svm.SelectItemTarget;
                if (selectItem == null)
                {
                    // With no target, the filter's selection is cleared, but all four categories
                    // below are still enabled.
                    vml.MainViewModel.CurrentWorkFlow.CmpFilter.UnselectAll();
                }

                vml.MainViewModel.CurrentWorkFlow.CmpFilter.InTarget = true;
                vml.MainViewModel.CurrentWorkFlow.CmpFilter.InBase = true;
                vml.MainViewModel.CurrentWorkFlow.CmpFilter.OutOfDate = true;
                vml.MainViewModel.CurrentWorkFlow.CmpFilter.BothDiff = true;
                vml.MainViewModel.CurrentWorkFlow.SetCompareFilterDataContext();
                vml.MainViewModel.CurrentWorkFlow.UpdateCompareFilterViews(this);

                // find data row
                DataRowView selecteDataRowView = null;
                // A row with no table, or a null target, skips the search. The loop scans the
                // table's default view for the DataRowView wrapping the row, which is what the
                // grid's SelectedItem takes.
                if (selectItem?.Table != null)
                {
                    foreach (DataRowView dr in selectItem.Table.DefaultView)
                    {
                        if (dr.Row == selectItem)
                        {
                            selecteDataRowView = dr;
                            break;
                        }
                    }
                }

                // If the row is not in the default view, selecting and scrolling are skipped, but
                // the tab still switches.
                if (selecteDataRowView != null)
                {
                    dataGrid.SelectedItem = selecteDataRowView;

                    // Required to force UI position update
                    dataGrid.UpdateLayout();
                    dataGrid.ScrollIntoView(selecteDataRowView);
                }

                // switch to software tab
                ((TabItem)Parent).IsSelected = true;
            }
        }
    }
}
