/*
 * Progress window that the user cannot close. Its content binds to a locator view model, and the
 * progress bar's maximum comes from a static value on the view model type. Once the native handle
 * exists, the system menu style is cleared from the window and a handler cancels every Closing
 * event.
 */
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for NoninteractiveProgressWindow.xaml
    /// </summary>
    public partial class NoninteractiveProgressWindow : Window
    {
        [DllImport("user32", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        private const int GWL_STYLE = -16;

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int WS_SYSMENU = 0x80000;

        public NoninteractiveProgressWindow()
        {
            InitializeComponent();
            ViewModelLocator Locator = ViewModelLocator.Locator;
            this.DataContext = Locator.NoninteractiveProgressWindowViewModel;
            // Maximum is read from the type, not the bound instance, and it is set once here.
            ProgressBarControl.Maximum = NoninteractiveProgressWindowViewModel.Maximum;
            // The native handle only exists after SourceInitialized, so the style change cannot
            // run in the constructor.
            SourceInitialized += DisableCloseWindow;
        }

        private void IgnoreWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        private void DisableCloseWindow(object sender, EventArgs e)
        {
            var hWnd = new WindowInteropHelper(this).Handle;
            // Reads the current style, clears only the WS_SYSMENU bit and writes it back. This
            // removes the title bar's system menu and close button while keeping the other style
            // bits.
            SetWindowLong(hWnd, GWL_STYLE, GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);
            // Cancelling in Closing also stops Close calls made from code, not just user attempts.
            this.Closing += IgnoreWindowClosing;
        }

        public NoninteractiveProgressWindowViewModel ViewModel
        {
            get
            {
                return (NoninteractiveProgressWindowViewModel)this.DataContext;
            }
            }
        }
}
