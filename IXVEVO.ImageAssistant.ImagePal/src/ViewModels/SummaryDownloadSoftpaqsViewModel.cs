using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// ViewModel class representing the Summary Download SoftPaqs Tab
    /// </summary>
    public class SummaryDownloadSoftpaqsViewModel : SummaryBaseViewModel
    {
        /// <summary>
        /// Write download only information to the HTML
        /// </summary>
        /// <param name="s">Stream to write the results to</param>
        /// <param name="targetConfig">Target operating system and language label</param>
        /// <param name="baseConfig">Base operating system and language label</param>
        /// <param name="notification">Possible notification to the user</param>
        public override void SaveResults(ResultsHTML s, string targetConfig, string baseConfig, string notification = null)
        {
            // Only the header is written, because this workflow has no result cards. The
            // notification goes in the fourth argument, as the other summaries do.
            s.BeginHTML(Strings.DOWNLOAD_SOFTPAQS, true, null, notification);
        }

        /// <summary>
        /// This method doesn't need to be used, because Get Software has no significant graphics
        /// </summary>
        public override void SetDisplayData(bool showData = true)
        {
            // Content always stays collapsed. Only the tab itself is shown or hidden, based on
            // showData.
            UiVisibility = showData ? Visibility.Visible : Visibility.Collapsed;
            ContentVisibility = Visibility.Collapsed;
        }
    }
}
