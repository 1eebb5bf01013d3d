/*
 * Solution subtype reusing SolutionSoftpaq's behaviour; one constructor forwards an id, name and
 * reference version with the Custom type, the other passes only the given type, as SolutionMSKB
 * does.
 */
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
	public class SolutionCustom : SolutionSoftpaq
	{
		public SolutionCustom(string solId, string name, string referenceVersion, DownloadDelegate downloader = null, CreateReportDelegate report = null)
			: base(solId, name, referenceVersion, downloader, report, Solution.SolutionType.Custom)
		{
		}

		public SolutionCustom(Solution.SolutionType solutionType, DownloadDelegate downloader = null, CreateReportDelegate report = null)
			: base(solutionType, null, downloader, report)
		{
		}
	}
}
