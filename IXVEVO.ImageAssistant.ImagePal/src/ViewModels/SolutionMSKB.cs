/*
 * Describes an MSKB item from an id, optional title and link: the id is uppercased and trimmed,
 * the name is "ID: title" or just the id, and AttachTo overwrites the recommendation's Comments,
 * so it needs a non-null recommendation.
 */
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
	public class SolutionMSKB : SolutionCustom
	{
		public SolutionMSKB(string kbId, string title, string kbLink, DownloadDelegate downloader = null, CreateReportDelegate report = null)
			: base(Solution.SolutionType.MSKB, downloader, report)
		{
			this.Info.Id = kbId.ToUpper().Trim();

			this.Info.Name = Info.Id;
			if (!string.IsNullOrEmpty(title))
			{
				this.Info.Name = string.Format("{0}: {1}", Info.Id, title);
			}

			this.Info.Url = kbLink;
			this.Info.Version = Strings.NOT_APPLICABLE;
		}

		public override void AttachTo(Recommendation recommendation)
		{
			base.AttachTo(recommendation);
			recommendation.Comments = Strings.MICROSOFT_UPDATE_RECOMMENDED;
		}
	}
}
