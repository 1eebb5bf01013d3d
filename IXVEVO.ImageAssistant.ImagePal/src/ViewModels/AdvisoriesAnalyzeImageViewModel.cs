namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// this class is the view model for Advisories on image on analzye image UI
    /// </summary>
    public class AdvisoriesAnalyzeImageViewModel : AdvisoriesBaseViewModel
    {
        /// <summary>
        /// constructor
        /// </summary>
        public AdvisoriesAnalyzeImageViewModel()
        {
        }
    }
}
