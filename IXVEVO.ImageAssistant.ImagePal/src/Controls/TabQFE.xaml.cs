/*
 * Handles selection requests from the QFE view model. It turns on the in-base compare filter,
 * refreshes the filtered views, selects the requested row if its table's default view contains it,
 * and switches to this tab.
 */
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.Data;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Interaction logic for TabQFE.xaml
    /// </summary>
    public partial class TabQFE : UserControl
    {
        #region private methods   
        public TabQFE()
        {
            InitializeComponent();
            WeakReferenceMessenger.Default.Register<ViewModelSelectItemMessage>(this, OnSelectItem);
        }

        private void OnSelectItem(object recipient, ViewModelSelectItemMessage message)
        {
            ViewModelLocator locator = ViewModelLocator.Locator;
            if (message.Sender is QfeViewModel qfeViewModel)
            {
                var targetRow = qfeViewModel.SelectItemTarget;
                // A null target clears every filter flag first, leaving only in-base set; a
                // non-null target adds in-base to whatever is already on.
                if (targetRow == null)
                {
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.UnselectAll();
                }

                locator.MainViewModel.CurrentWorkFlow.CmpFilter.InBase = true;
                locator.MainViewModel.CurrentWorkFlow.SetCompareFilterDataContext();
                locator.MainViewModel.CurrentWorkFlow.UpdateCompareFilterViews(this);

                DataRowView selectedRow = null;
                if (targetRow?.Table != null)
                {
                    // Rows are matched by reference to the target DataRow, and the loop stops at
                    // the first match.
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
                    // The grid is laid out again before scrolling so the newly filtered rows are
                    // arranged.
                    dataGrid.UpdateLayout();
                    dataGrid.ScrollIntoView(selectedRow);
                }

                ((TabItem)Parent).IsSelected = true;
            }
        }
        #endregion
    }
}
