namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// this is the view model for Advisories on download SoftPaqs UI
    /// </summary>
    public class AdvisoriesDownloadSoftPaqsViewModel : AdvisoriesBaseViewModel
    {
        /// <summary>
        /// constructor
        /// </summary>
        public AdvisoriesDownloadSoftPaqsViewModel()
        {
        }
    }
}
