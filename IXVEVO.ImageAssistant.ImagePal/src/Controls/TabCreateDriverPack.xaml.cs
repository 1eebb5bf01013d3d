/*
 * Keeps an OS combo box and a product search-results list in step with one drivers view model
 * reached through a static locator. On load, the combo box takes its index from the view model's
 * SelectedOSIndex, which raises the combo's selection handler. That handler records the chosen OS
 * in the view model and sends an OS filter message aimed at the view model. Picking a product
 * stores it with the current combo index.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    public partial class TabCreateDriverPack : UserControl
    {
        /// <summary>
        /// Static, so every instance of this tab reads and writes the same view model.
        /// </summary>
        private static ViewModelLocator viewModelLocator = ViewModelLocator.Locator;
        
        public TabCreateDriverPack()
        {
            InitializeComponent();
            this.Loaded += TabCreateDriverPack_Loaded;
        }

        private void TabCreateDriverPack_Loaded(object sender, RoutedEventArgs e)
        {
            cbSelectComponents.SelectedIndex = viewModelLocator.WfGetDriversViewModel.SelectedOSIndex;
        }

        /// <summary>
        /// Triggers a message to the Source list view to change the displayed products based on the selected OS
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			OSFilterSelectionMessage msg = new OSFilterSelectionMessage();

			if (e.Source is ComboBox cb)
			{
				// Before the combo is loaded, or when the selection is not an OSInfo, the message
				// goes out cleared (null, -1) and the view model keeps its stored OS.
				if (cb.SelectedItem is OSInfo osInfo && cb.IsLoaded)
				{
					msg.SelectedOS = osInfo;
					msg.SelectedIndex = cb.SelectedIndex;
					viewModelLocator.WfGetDriversViewModel.SelectedOS = osInfo;
					viewModelLocator.WfGetDriversViewModel.SelectedOSIndex = cb.SelectedIndex;
				}
				else
				{
					msg.SelectedOS = null;
					msg.SelectedIndex = -1;
				}
				msg.Target = viewModelLocator.WfGetDriversViewModel;
                msg.ShowNonDPBCompliantPlatforms = false;
                WeakReferenceMessenger.Default.Send(msg);
			}
        }

        /// <summary>
        /// Event handler to set the Selected Product in the View Model when the user
        /// selects a different item in the search results listview.
        /// </summary>
        private void SupportedProductsSearchResultsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A pure deselection adds no items, so the selected product stays as it was.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                if (sender is ListView lv && lv.IsLoaded)
                {
                    if (e.AddedItems[0] is ProductInfo pi)
                    {
                        // Only the first added item is used, and the view model gets the result of
                        // Clone rather than the list's own item.
                        viewModelLocator.WfGetDriversViewModel.SelectedProduct =
                            pi.Clone();
                        viewModelLocator.WfGetDriversViewModel.SelectedOSIndex = 
                            cbSelectComponents.SelectedIndex;
                    }
                }
            }
        }
    }
}
