using System;
using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using Microsoft.Win32;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The open and save dialogs of the program. Each returns the chosen path, or null when the
    /// dialog is cancelled.
    /// </summary>
    public static class FileDialog
    {
        private const string ZIP_FILTER = "Zip files (*.zip)|*.zip";

        /// <summary>
        /// The user's Downloads folder.
        /// </summary>
        public static string ShellDownloadFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        public static string GetOpenFilename(string filter, string title, string fileName)
        {
            var dialog = new OpenFileDialog
            {
                Filter = filter,
                Title = title ?? string.Empty,
                FileName = fileName ?? string.Empty,
                CheckFileExists = true,
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string GetSaveFilename(string filter, string title, string fileName)
        {
            var dialog = new SaveFileDialog
            {
                Filter = filter,
                Title = title ?? string.Empty,
                FileName = fileName ?? string.Empty,
                OverwritePrompt = true,
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// A captured configuration (XML) to analyze.
        /// </summary>
        public static string GetConfigurationFile(string title)
        {
            return GetOpenFilename(Strings.FILEDIALOG_CONFIG_FILTER, title, null);
        }

        /// <summary>
        /// The zip file the configuration files of a product are saved to.
        /// </summary>
        public static string GetSaveConfigurationFilesZip(string title, string productName)
        {
            return GetSaveFilename(ZIP_FILTER, title, productName);
        }

        /// <summary>
        /// A folder, chosen with the folder browser.
        /// </summary>
        public static string GetSaveFolder(string description)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = description ?? string.Empty, ShowNewFolderButton = true })
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
