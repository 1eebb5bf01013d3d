using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the advisories tab: the security advisories (TRAdvisory) published for the
    /// analysed platform. Each workflow has its own.
    /// </summary>
    public class AdvisoriesBaseViewModel : ObservableRecipient
    {
        private Visibility _uiVisibility = Visibility.Collapsed;

        public TRAdvisory Advisories { get; } = new TRAdvisory();

        /// <summary>
        /// Whether the tab is shown: only when the last analysis found advisories.
        /// </summary>
        public Visibility UiVisibility
        {
            get => _uiVisibility;
            set => SetProperty(ref _uiVisibility, value);
        }

        public void SetDisplayData(bool showData = true)
        {
            UiVisibility = showData && Advisories.DT != null && Advisories.DT.Rows.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
