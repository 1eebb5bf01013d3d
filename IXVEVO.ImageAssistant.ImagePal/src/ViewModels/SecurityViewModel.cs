using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the security tab: the TRSecurityCenter reader whose results the tab shows. Each workflow
    /// has its own (the classes below), so each keeps its own results.
    /// </summary>
    public class SecurityViewModel : TRResultsViewModel
    {
        public SecurityViewModel()
        {
            SecurityCenter = new TRSecurityCenter();
        }

        public TRSecurityCenter SecurityCenter { get; }

        protected override TRBase Reader => SecurityCenter;

        /// <summary>
        /// The security table holds no compare results (no CompareResultType column), so the
        /// workflow's compare filter does not apply to it.
        /// </summary>
        public override void SetDisplayData(string filters)
        {
        }
    }

    public class SecurityAnalyzeImageViewModel : SecurityViewModel
    {
    }

    public class SecurityDownloadSoftPaqsViewModel : SecurityViewModel
    {
    }

    public class SecurityGetDriversViewModel : SecurityViewModel
    {
    }
}
