using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for MyProductsListWindow.xaml
    /// </summary>
    public partial class MyProductsListWindow : Window
    {
        public MyProductsListWindow()
        {

            InitializeComponent();
            // The designer has no locator, so the data context, the message subscription and the
            // load hook are only wired at run time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = ViewModelLocator.Locator.EditMyProductsViewModel;
                // The messenger holds the window only weakly, so registering here does not keep a
                // closed window alive; the view model can close it by sending this message.
                WeakReferenceMessenger.Default.Register<CloseMyProductListWindowMessage>(this, OnCloseMyProductsListWindow);
                this.Loaded += MyProductsListWindow_Loaded;
            }
        }

        private void MyProductsListWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading is forwarded to the shared view model so it can refresh its lists each time
            // the window opens.
            ViewModelLocator.Locator.EditMyProductsViewModel.OnLoaded();
        }

        private void OnCloseMyProductsListWindow(object recipient, CloseMyProductListWindowMessage message)
        {
            this.Close();
        }

        /// <summary>
        /// Stops elements inside the expandable menu from automatically bringing themselves into view when clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Event handler that is called when a filter comboBox changes value. Takes the new selected filter
        /// value and translates it into a filter change request that is sent back to the viewmodel as a message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var message = new Common.OSFilterSelectionMessage();
            var comboBox = e.Source as System.Windows.Controls.ComboBox;
            if (comboBox != null)
            {
                var selectedOS = comboBox.SelectedItem as OSInfo;
                if (selectedOS != null)
                {
                    // The target is set to this window's data context so that only the view model
                    // bound here acts on the filter change.
                    message.Target = this.DataContext;
                    message.SelectedOS = selectedOS;
                    message.SelectedIndex = comboBox.SelectedIndex;
                    // This path always asks for every platform to be shown, compliant or not.
                    message.ShowNonDPBCompliantPlatforms = true;
                    WeakReferenceMessenger.Default.Send(message);
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The view model is shared through the locator, so it is told that the window closed
            // so it can release per-window state.
            base.OnClosed(e);
            ViewModelLocator.Locator.EditMyProductsViewModel.OnClose();
        }        
    }
}
