/*
 * Shows the firmware tab and answers selection requests from a FirmwareViewModel by resetting the
 * compare filter, selecting and scrolling to the requested row in the grid, and bringing the tab
 * forward.
 */
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Interaction logic for TabFirmware.xaml
    /// </summary>
    public partial class TabFirmware : UserControl
    {
        public TabFirmware()
        {
            this.InitializeComponent();

            // Every ViewModelSelectItemMessage reaches this handler, but only those sent by a
            // FirmwareViewModel are acted on.
            WeakReferenceMessenger.Default.Register<ViewModelSelectItemMessage>(this, OnSelectItem);
        }

        private void OnSelectItem(object recipient, ViewModelSelectItemMessage message)
        {
            var locator = ViewModelLocator.Locator;
            if (message.Sender is FirmwareViewModel vm)
            {
                var row = vm.SelectItemTarget;
                if (row == null)
                {
                    // A null target clears the filter's selection.
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.UnselectAll();
                }
                locator.MainViewModel.CurrentWorkFlow.CmpFilter.InTarget = true;
                locator.MainViewModel.CurrentWorkFlow.CmpFilter.InBase = true;
                locator.MainViewModel.CurrentWorkFlow.CmpFilter.OutOfDate = true;
                // The filter is reset and the views refreshed before the row search, which reads
                // DefaultView after this update.
                locator.MainViewModel.CurrentWorkFlow.SetCompareFilterDataContext();
                locator.MainViewModel.CurrentWorkFlow.UpdateCompareFilterViews(this);
                System.Data.DataRowView rowView = null;
                if (row?.Table != null)
                {
                    // The grid holds DataRowView items, so the view wrapping the row is found by
                    // linear search; if the view hides the row, nothing is selected.
                    for (int n = 0; n < row.Table.DefaultView.Count; n++)
                    {
                        if (row.Table.DefaultView[n].Row == row)
                        {
                            rowView = row.Table.DefaultView[n];
                            break;
                        }
                    }
                }
                if (rowView != null)
                {
                    dataGrid.SelectedItem = rowView;
                    // Layout is updated first so ScrollIntoView works on current items.
                    dataGrid.UpdateLayout();
                    dataGrid.ScrollIntoView(rowView);
                }
                ((TabItem)Parent).IsSelected = true;
            }
        }
    }
}
