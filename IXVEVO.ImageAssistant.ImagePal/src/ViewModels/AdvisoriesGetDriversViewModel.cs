namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// this is the view model for advisory ui on get drivers ui
    /// </summary>
    public class AdvisoriesGetDriversViewModel : AdvisoriesBaseViewModel
    {
        /// <summary>
        /// constructor
        /// </summary>
        public AdvisoriesGetDriversViewModel()
        {
        }
    }
}
