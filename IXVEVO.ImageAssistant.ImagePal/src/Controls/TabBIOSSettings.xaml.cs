/*
 * Reacts to selection requests from the BIOS settings view model by adjusting the shared compare
 * filter, refreshing the filtered views, highlighting the BIOS version row in the grid and
 * bringing this tab to the front. Every tab control registers for the same message type, so each
 * one checks the sender before doing anything.
 */
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System;
using System.Data;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Interaction logic for TabBIOSSettings.xaml
    /// </summary>
    public partial class TabBIOSSettings : UserControl
    {
        #region private methods
        public TabBIOSSettings()
        {
            InitializeComponent();
            // The messenger holds this control weakly, so registering does not keep a closed tab
            // alive.
            WeakReferenceMessenger.Default.Register<ViewModelSelectItemMessage>(this, OnSelectItem);
        }

        private void OnSelectItem(object recipient, ViewModelSelectItemMessage message)
        {
            var locator = ViewModelLocator.Locator;
            if (message.Sender is BiosSettingsViewModel biosSettingsVM)
            {
                var targetRow = biosSettingsVM.SelectItemTarget;
                // With no target row the filter is reset first, and only the flags below end up
                // on; with a target row, the current flags are kept and these are added to them.
                if (targetRow == null)
                {
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.UnselectAll();
                }

                if (biosSettingsVM.SelectItemInTarget)
                {
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.InTarget = true;
                }

                if (biosSettingsVM.SelectItemInBase)
                {
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.InBase = true;
                }

                if (biosSettingsVM.SelectItemBothDiff)
                {
                    locator.MainViewModel.CurrentWorkFlow.CmpFilter.BothDiff = true;
                }

                locator.MainViewModel.CurrentWorkFlow.SetCompareFilterDataContext();
                locator.MainViewModel.CurrentWorkFlow.UpdateCompareFilterViews(this);
                DataRowView selectedRow = null;
                // Takes the first grid row, after filtering, that the BIOS helper reports as the
                // BIOS version row.
                foreach (DataRowView row in dataGrid.Items)
                {
                    if (TRBIOSSettings.IsBIOSVersion(row.Row))
                    {
                        selectedRow = row;
                        break;
                    }
                }

                // A target row keeps that selection only if its table has a Property column whose
                // value is exactly "BIOS Version"; any other target leaves nothing selected.
                if (targetRow != null)
                {
                    if (!targetRow.Table.Columns.Contains("Property") ||
                        targetRow["Property"] == null ||
                        targetRow["Property"].ToString() != "BIOS Version")
                    {
                        selectedRow = null;
                    }
                }
                
                if (selectedRow != null)
                {
                    dataGrid.SelectedItem = selectedRow;
                    // Layout is updated before scrolling so the grid has arranged the refreshed
                    // rows.
                    dataGrid.UpdateLayout();
                    dataGrid.ScrollIntoView(selectedRow);
                }

                ((TabItem)Parent).IsSelected = true;
            }
        }
        #endregion
    }
}
