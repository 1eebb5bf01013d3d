/*
 * Handles selection requests from the drivers view model. It turns on the yellow-bang and
 * out-of-date compare filters, refreshes the filtered views, selects the requested driver row and
 * shows this tab, and ignores messages from other senders.
 */
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.Data;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Interaction logic for TabDrivers.xaml
    /// </summary>
    public partial class TabDrivers : UserControl
    {
        #region private methods
        public TabDrivers()
        {
            InitializeComponent();
            WeakReferenceMessenger.Default.Register<ViewModelSelectItemMessage>(this, OnSelectItem);
        }

        private void OnSelectItem(object recipient, ViewModelSelectItemMessage message)
        {
            ViewModelLocator locator = ViewModelLocator.Locator;
            if (message.Sender is DriversViewModel driversVM)
            {
                var targetRow = driversVM.SelectItemTarget;
                // Without a target row every filter flag is cleared, so only the two set below
                // remain on; with a target row, flags already on stay on.
                if (targetRow == null)
                {
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.UnselectAll();
                }

                locator.MainViewModel.CurrentWorkFlow.CmpFilter.YellowBang = true;
                locator.MainViewModel.CurrentWorkFlow.CmpFilter.OutOfDate = true;
                locator.MainViewModel.CurrentWorkFlow.SetCompareFilterDataContext();
                locator.MainViewModel.CurrentWorkFlow.UpdateCompareFilterViews(this);

                DataRowView selectedRow = null;
                // Looks for the view item that wraps the target row, matched by reference, in its
                // table's default view; if the row is not in that view, nothing is selected.
                if (targetRow?.Table != null)
                {
                    foreach (DataRowView row in targetRow.Table.DefaultView)
                    {
                        if (row.Row == targetRow)
                        {
                            selectedRow = row;
                            break;
                        }
                    }
                }

                if (selectedRow != null)
                {
                    dataGrid.SelectedItem = selectedRow;
                    dataGrid.UpdateLayout();
                    // Scrolling after UpdateLayout lets the grid reach the row once the refreshed
                    // items are arranged; the control must sit directly inside a TabItem for the
                    // tab switch that follows.
                    dataGrid.ScrollIntoView(selectedRow);
                }

                ((TabItem)Parent).IsSelected = true;
            }
        }
        #endregion
    }
}
