namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using IXVEVO.ImageAssistant.ImagePal.Common;
    using IXVEVO.ImageAssistant.ImagePal.Properties;
    using IXVEVO.ImageAssistant.ImagePal.ViewModels;

    /// <summary>
    /// main window
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        private static readonly ViewModelLocator Locator = ViewModelLocator.Locator;

        /// <summary>
        /// save results
        /// </summary>
        public static readonly RoutedCommand SaveMyImageAndGoldenImage = new RoutedCommand();
        /// <summary>
        /// Upper bounds for the first size only; the user can still resize past them afterwards.
        /// </summary>
        private const double INITIAL_WIDTH_MAX = 1500;
        private const double INITIAL_HEIGHT_MAX = 800;
        private const int MAX_PATH_LENGTH = 260;
        private IntPtr _hwnd;
        private IntPtr _hwndParent;

        [DllImport("shell32.dll",
            CharSet = CharSet.Unicode,
            ExactSpelling = false,
            SetLastError = false,
            BestFitMapping = false,
            ThrowOnUnmappableChar = true,
            PreserveSig = true)]
        private static extern IntPtr ExtractAssociatedIcon(IntPtr hInst, StringBuilder lpIconPath, out ushort lpiIcon);

        /// <summary>
        /// initialize the window
        /// </summary>
        public MainWindow()
        {
            // Registers itself with the view model before InitializeComponent, so anything the
            // XAML binds during initialization can already reach this window.
            Locator.MainViewModel.MainWindow = this;
            InitializeComponent();

            // The saved results of the two list screens hold the rows of the grids they show.
            Locator.RecommendationsDownloadSoftpaqs.DgUpdateAllSoftpaqs = dgUpdateAllSoftpaqs;
            Locator.RecommendationsGetDrivers.DgUpdateAllSoftpaqs = GetDriversRecommendations.dataGrid;
            // File > Export to CSV writes the Download SoftPaqs list's rows (TabRecommendation sets its own).
            Locator.RecommendationsDownloadSoftpaqs.ExportToCSVMethod = () => new DataGridReport().ExportToCsv(dgUpdateAllSoftpaqs, "RecommendationsDownloadSoftpaqs.csv");

            // initialize menu key gestures
            SaveMyImageAndGoldenImage.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift));

            // The messenger holds this window weakly, so the registration does not keep the window
            // alive on its own.
            WeakReferenceMessenger.Default.Register<DownloadSoftPaqsEditMyProductsListButtonPressedMessage>(this, this.OnEditMyProductsListButtonPressed);

            ModernMenuAnalyzeItem.IsSelected = true; // set analyze form as the initial selected button
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetParent(
            IntPtr hwnd,
            IntPtr hwndNewParent);

        /// <summary>
        /// Runs once the HWND exists, which is the earliest point a native handle can be
        /// reparented.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // make ImagePal UI invisible if running silently
            if (Settings.Default.Silent == true)
            {
                var hwndSource = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;

                // FromVisual can return null or a non-HwndSource source; in that case the window
                // stays visible even in silent mode.
                if (hwndSource != null)
                {
                    this._hwnd = hwndSource.Handle;
                    // Reparenting to the message-only parent (-3) removes the window from the
                    // desktop, so nothing shows even if it is later made visible; the old parent
                    // is kept in _hwndParent.
                    this._hwndParent = SetParent(this._hwnd, (IntPtr)(-3)); // HWND_MESSAGE
                    this.Visibility = Visibility.Hidden;
                }
            }
        }

        private void OnEditMyProductsListButtonPressed(object recipient, DownloadSoftPaqsEditMyProductsListButtonPressedMessage message)
        {
            // Takes the owner from Application.Current.MainWindow rather than this, and the cast
            // throws if the application's main window is not a MainWindow.
            var owner = (MainWindow)System.Windows.Application.Current.MainWindow;
            var w = new MyProductsListWindow { Owner = owner };
            // Modal, so the message handler blocks until the product list window closes.
            _ = w.ShowDialog();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void Window_Loaded(object sender, EventArgs e)
        {
            // this is to prevent the window from being too big when user resolution is too high.
            if (Width > INITIAL_WIDTH_MAX)
            {
                Width = INITIAL_WIDTH_MAX;
            }

            if (Height > INITIAL_HEIGHT_MAX)
            {
                Height = INITIAL_HEIGHT_MAX;
            }
        }
    }
}
