using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// ViewModel class representing the Summary Get SoftPaqs Tab
    /// </summary>
    public class SummaryGetDriversViewModel : SummaryBaseViewModel
    {
        /// <summary>
        /// Write create only information to the HTML
        /// </summary>
        /// <param name="s">Stream to write the results to</param>
        /// <param name="targetConfig">Target operating system and language label</param>
        /// <param name="baseConfig">Base operating system and language label</param>
        /// <param name="notification">Possible notification to the user</param>
        public override void SaveResults(ResultsHTML s, string targetConfig, string baseConfig, string notification = null)
        {
            // The product selection comes from the shared locator instance, so it reflects
            // whatever the user currently has selected in the driver pack workflow.
            WfGetDriversViewModel wfGetDriversViewModel = ViewModels.ViewModelLocator.Locator.WfGetDriversViewModel;
            s.BeginHTML(Strings.CREATE_DRIVER_PACK, true, null, notification);
            s.StartCard(Strings.LIST_HDR_PRODUCT);
            // The header row has two columns, so the product info HTML must supply rows with
            // product name and OS version in that order.
            s.StartTable(new[]{Strings.HP_PRODUCT_NAME_LABEL, Strings.OS_VERSION}, false);
            s.WriteLine(wfGetDriversViewModel.GetSelectedProductInfoHTML());
            s.EndTable();
            s.EndCard();
        }

        /// <summary>
        /// This method doesn't need to be used, because Get Software has no significant graphics
        /// </summary>
        public override void SetDisplayData(bool showData = true)
        {
            // Only the tab's visibility follows showData. The content panel is never shown.
            UiVisibility = showData ? Visibility.Visible : Visibility.Collapsed;
            ContentVisibility = Visibility.Collapsed;
        }
    }
}
