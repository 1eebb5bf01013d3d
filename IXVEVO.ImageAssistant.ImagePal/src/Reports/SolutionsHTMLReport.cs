using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;

namespace IXVEVO.ImageAssistant.ImagePal.Reports
{
    /// <summary>
    /// The HTML readme of a download: the solutions downloaded (one row per SoftPaq, with the
    /// components it serves, links to what is on disk and what became of it), those that failed,
    /// and their return codes.
    /// </summary>
    public class SolutionsHTMLReport : ReportHTML
    {
        private static readonly string[] DefaultDownloadedSolutionsCols = new string[]
        {
            Strings.SOLUTION,
            Strings.COMPONENT,
            Strings.LIST_HDR_VERSION,
            Strings.LIST_HDR_COMMENTS,
        };

        private static readonly string[] DefaultFailedSolutionsCols = new string[]
        {
            Strings.SOLUTION,
            Strings.COMPONENT,
            Strings.LIST_HDR_COMMENTS,
        };

        private readonly string[] _downloadedSolutionsCols;
        private readonly string[] _failedSolutionsCols;

        public SolutionsHTMLReport(FileStream fs) : this(fs, null)
        {
        }

        public SolutionsHTMLReport(FileStream fs, string[] downloadedSolutionsCols, string[] failedSolutionsCols = null) : base(fs)
        {
            _downloadedSolutionsCols = downloadedSolutionsCols ?? DefaultDownloadedSolutionsCols;
            _failedSolutionsCols = failedSolutionsCols ?? DefaultFailedSolutionsCols;
        }

        /// <summary>
        /// A table of name and value rows inside the analysis summary card.
        /// </summary>
        public void StartResourcesTableAnalyze()
        {
            StartResourcesTable();
        }

        #region Solution cells

        /// <summary>
        /// The components (recommendations) the solution's SoftPaq serves, among solutions.
        /// </summary>
        public List<string> ComponentsFromSolution(SolutionSoftpaq sol, List<SolutionSoftpaq> solutions)
        {
            return solutions.Where(s => string.Equals(s.Info.Id, sol.Info.Id, StringComparison.OrdinalIgnoreCase) && s.TheRecommendation != null)
                            .Select(s => s.TheRecommendation.Component)
                            .Where(c => !string.IsNullOrEmpty(c))
                            .Distinct()
                            .ToList();
        }

        /// <summary>
        /// Where the solution is on disk for the job: the folder it was extracted to, or the
        /// downloaded package; null for a solution that is not a SoftPaq or not on disk.
        /// </summary>
        public string SolutionNameLink(SolutionSoftpaq sol, JobOperation jobOperation)
        {
            if (sol.Type != Solution.SolutionType.Softpaq)
            {
                return null;
            }
            if (jobOperation != JobOperation.DownloadOnly && !string.IsNullOrEmpty(sol.UnpackFolderPath) && Directory.Exists(sol.UnpackFolderPath))
            {
                return new Uri(Path.GetFullPath(sol.UnpackFolderPath)).AbsoluteUri;
            }
            return File.Exists(sol.DownloadedPath) ? new Uri(Path.GetFullPath(sol.DownloadedPath)).AbsoluteUri : null;
        }

        /// <summary>
        /// The downloaded release notes of the solution (beside the package or in the folder it
        /// was extracted to); null when there are none.
        /// </summary>
        public string LocalReleaseNotesLink(SolutionSoftpaq sol)
        {
            string name = sol.Info.Id + ".html";
            foreach (var folder in new[] { sol.UnpackFolderPath, string.IsNullOrEmpty(sol.DownloadedPath) ? null : Path.GetDirectoryName(sol.DownloadedPath) })
            {
                if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, name)))
                {
                    return new Uri(Path.GetFullPath(Path.Combine(folder, name))).AbsoluteUri;
                }
            }
            return null;
        }

        /// <summary>
        /// What became of the solution in the job, as HTML: its install result, or whether it
        /// was extracted and has an install script.
        /// </summary>
        public string Comments(SolutionSoftpaq sol, JobOperation jobOperation)
        {
            var comments = new List<string>();
            if (jobOperation == JobOperation.DownloadAndInstall)
            {
                string returnCode = Softpaq.InstallReturnCodeString(sol.InstallExitCode, sol.CVAReturnCodes, out bool successful, out bool rebootRequired);
                if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_COMPLETED)
                {
                    comments.Add(string.Format(COMMENT_STATUS_FMT, successful ? ITEM_GOOD : ITEM_ERROR,
                        Encode(rebootRequired ? Strings.INSTALL_STATUS_PASS_REBOOT_REQUIRED : successful ? Strings.INSTALL_STATUS_PASS : Strings.INSTALL_STATUS_FAIL)));
                    if (!successful && !string.IsNullOrWhiteSpace(returnCode))
                    {
                        comments.Add(Encode(returnCode));
                    }
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_SILENT_INSTALL_NOT_SUPPORTED)
                {
                    comments.Add(string.Format(COMMENT_STATUS_FMT, ITEM_WARNING, Encode(Strings.REQUIRED_INTERACTIVE_INSTALLATION)));
                }
                else
                {
                    comments.Add(string.Format(COMMENT_STATUS_FMT, ITEM_WARNING, Encode(Strings.SKIPPED)));
                }
            }
            else if (jobOperation == JobOperation.DownloadAndExtract)
            {
                if (!sol.SoftpaqExtracted)
                {
                    comments.Add(string.Format(COMMENT_STATUS_FMT, ITEM_ERROR, Encode(Strings.ERR_INSTALL_CMD_CREATE_FAILED)));
                }
                else if (!sol.IsSSMCompliant)
                {
                    comments.Add(string.Format(COMMENT_STATUS_FMT, ITEM_WARNING, Encode(Strings.REQUIRED_INTERACTIVE_INSTALLATION)));
                }
            }
            if (sol.InfInstallRequired)
            {
                comments.Add(Encode(Strings.INF_INSTALL_REQUIRED));
            }
            return comments.Count == 0 ? SPACE : string.Join(NEW_LINE, comments);
        }

        #endregion

        #region Cards

        /// <summary>
        /// The table of the downloaded SoftPaqs, one row per SoftPaq; returns those listed (null
        /// when none was), which the install-all script is written for.
        /// </summary>
        public virtual SolutionSoftpaq[] SuccessfullyDownloadedSolutions(List<SolutionSoftpaq> solutions, JobOperation jobOperation)
        {
            var listed = new List<SolutionSoftpaq>();
            var softpaqs = (solutions ?? new List<SolutionSoftpaq>()).Where(s => s.Type == Solution.SolutionType.Softpaq && !string.IsNullOrEmpty(s.Info.Id)).ToList();
            if (softpaqs.Count == 0)
            {
                return null;
            }

            StartTable(_downloadedSolutionsCols);
            int row = 0;
            foreach (var sol in softpaqs)
            {
                if (listed.Any(s => string.Equals(s.Info.Id, sol.Info.Id, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                string components = string.Join(NEW_LINE, ComponentsFromSolution(sol, softpaqs).Select(c => HttpUtility.HtmlEncode(c)));
                TableRowStart(ref row);
                DownloadedSolutionTableRowEntry(row, sol, sol.Info.Id.ToUpper(), components, jobOperation);
                TableRowEnd();
                listed.Add(sol);
            }
            EndTable();
            return listed.ToArray();
        }

        /// <summary>
        /// The cells of one downloaded SoftPaq, in the order of the table's columns: the name
        /// (linked to where it is) and id (linked to its release notes), its components, its
        /// version and what became of it.
        /// </summary>
        protected virtual void DownloadedSolutionTableRowEntry(int row, SolutionSoftpaq sol, string solId, string compsHTML, JobOperation jobOperation)
        {
            TableCellStart(string.Empty, false);
            WriteLink(sol.Info.Name, SolutionNameLink(sol, jobOperation));
            WriteNewLine();
            WriteLink(solId, LocalReleaseNotesLink(sol));
            TableCellEnd();
            TableCell(compsHTML, false, false);
            TableCell(string.IsNullOrEmpty(sol.TheRecommendation?.ReferenceVersion) ? sol.Info.Version : sol.TheRecommendation.ReferenceVersion);
            TableCell(Comments(sol, jobOperation), false, false);
        }

        /// <summary>
        /// How many of the solutions installed successfully, and how many of those need a reboot.
        /// </summary>
        public void SuccessfullyDownloadedAndInstalledSolutions(List<SolutionSoftpaq> solutions, out int numInstalled, out int numInstalledAndReboot)
        {
            numInstalled = 0;
            numInstalledAndReboot = 0;
            foreach (var sol in (solutions ?? new List<SolutionSoftpaq>()).Where(s => s.InstallationStatus == Solution.InstallStatus.INSTALL_COMPLETED))
            {
                Softpaq.InstallReturnCodeString(sol.InstallExitCode, sol.CVAReturnCodes, out bool successful, out bool rebootRequired);
                if (successful)
                {
                    numInstalled++;
                    if (rebootRequired)
                    {
                        numInstalledAndReboot++;
                    }
                }
            }
        }

        /// <summary>
        /// The custom solutions (instructions rather than packages) among the downloaded ones.
        /// </summary>
        public void DownloadedCustomSolutions(List<SolutionSoftpaq> solutions)
        {
            var custom = (solutions ?? new List<SolutionSoftpaq>()).Where(s => s.Type == Solution.SolutionType.Custom).ToList();
            foreach (var sol in custom)
            {
                sol.Report(this);
            }
        }

        /// <summary>
        /// The card of the solutions that could not be downloaded, with the address and error.
        /// </summary>
        public void FailedDownloadedSolutions(List<SolutionSoftpaq> solutions)
        {
            if (solutions == null || solutions.Count == 0)
            {
                return;
            }

            StartCard(Strings.OPERATION_FAILED, string.Empty, true, true);
            StartTable(_failedSolutionsCols);
            int row = 0;
            foreach (var sol in solutions)
            {
                TableRowStart(ref row);
                TableCellStart(string.Empty, false);
                WriteLink(sol.Info.Name, sol.Info.Url);
                WriteNewLine();
                WriteLine(Encode(sol.Info.Id.ToUpper()));
                TableCellEnd();
                TableCell(sol.TheRecommendation?.Component ?? string.Empty);
                var error = new StringBuilder(Encode(sol.FailedURI));
                if (!string.IsNullOrEmpty(sol.FailedURIErrMessage))
                {
                    error.Append(NEW_LINE).Append(Encode(sol.FailedURIErrMessage));
                }
                TableCell(error.ToString(), false, false);
                TableRowEnd();
            }
            EndTable();
            EndCard();
        }

        /// <summary>
        /// The card of the return codes of the downloaded SoftPaqs.
        /// </summary>
        public void DownloadedSolutionsReturnCodes(List<SolutionSoftpaq> solutions)
        {
            if (solutions != null && solutions.Any(s => s.CVAReturnCodes != null && s.CVAReturnCodes.Length > 0))
            {
                this.WriteReturnCodesCard(solutions);
            }
        }

        #endregion
    }
}
