/*
 * Writes an HTML report of forced installation results for one computer. Each solution gets a
 * table row with its links, version, status, comment and UWP notes, and there are also category
 * caption rows and advisory rows. CreateForcedInstallHtmlReport drives the flow. BuildHtmlResults
 * first fills the shared _resultsHtml buffer, calling the category, row and advisory builders for
 * each item. That buffer is then written as the body of a single table, wrapped in the document
 * and card markup, and a second card lists CVA return codes for each softpaq. BuildHtmlResults
 * must run before anything reads or appends to the buffer, since the buffer is only created there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.Reports
{
    /// <summary>
    /// The category, advisory and results builders are protected virtual, so a subclass can reshape
    /// those rows, but every builder appends to the same _resultsHtml buffer.
    /// </summary>
    public class ForceInstallHTMLReport
    {
        /// <summary>
        /// Null until BuildHtmlResults first runs, so calling BuildHtmlResultsNewRow,
        /// BuildHtmlAdvisoriesRow or BuildHtmlResultsNewCategory before that throws a
        /// NullReferenceException.
        /// </summary>
        private StringBuilder _resultsHtml;
        /// <summary>
        /// The five headers set the table's columns, and their count is the colspan of caption and
        /// advisory rows. BuildHtmlResultsNewRow writes exactly five cells in this order, so adding
        /// or moving a header means changing that row format too.
        /// </summary>
        static readonly string[] DownloadedAndInstalledSolutionsCols = new string[]
        {
            Resources.Strings.SOLUTION,
            Resources.Strings.LIST_HDR_VERSION,
            Resources.Strings.LIST_HDR_INSTALLATION_STATUS,
            Resources.Strings.LIST_HDR_COMMENTS,
            Resources.Strings.LIST_HDR_INSTALL_NOTES
        };
        public ForceInstallHTMLReport()
        {

        }

        /// <summary>
        /// reportFilePath is opened as a file path, and OpenOrCreate with SetLength(0) empties any
        /// earlier report. The method always returns true. Both streams are already disposed when
        /// it returns, so the out values are usable only as references.
        /// </summary>
        public bool CreateForcedInstallHtmlReport(string reportFilePath, string computerName, List<SolutionSoftpaq> solutions, out FileStream fs, out  SolutionsHTMLReport sw)
        {
            fs = new FileStream(reportFilePath, FileMode.OpenOrCreate, FileAccess.Write);
            fs.SetLength(0);

            // The same header array is handed to the writer here and to StartTable below, so both
            // see the same columns.
            sw = new SolutionsHTMLReport(fs, DownloadedAndInstalledSolutionsCols);
            // Rows are built into _resultsHtml before the document is started, and are written
            // later, inside the table.
            BuildHtmlResults(sw, solutions, true);
            // The page title is the resource format string filled with the computer name.
            sw.BeginHTML(string.Format(Resources.Strings.SOLUTIONS_FOR_FMT, computerName), true);
            sw.StartCard(Resources.Strings.INSTALLATION_STATUS, "", true, true);
            sw.StartTable(DownloadedAndInstalledSolutionsCols, false);
            sw.WriteLine(_resultsHtml);
            sw.EndTable();
            sw.EndCard();
            // Adds a second card after the status table with one row for each distinct softpaq id
            // that has CVA return codes.
            sw.WriteReturnCodesCard(solutions);
            sw.EndHTML();
            // The report writer is disposed before the file stream it was built on.
            sw.Dispose();
            fs.Dispose();

            return true;
        }

        /// <summary>
        /// Builds one result row. The return code text and the successful and rebootRequired flags
        /// come from Softpaq.InstallReturnCodeString, and the same flags feed both the status and
        /// the comment, so the two cells stay consistent.
        /// </summary>
        protected void BuildHtmlResultsNewRow(SolutionSoftpaq sol, string softpaqLinks)
        {
            bool successful, rebootRequired;
            string installRetCodeString = Softpaq.InstallReturnCodeString(sol.InstallExitCode, sol.CVAReturnCodes, out successful, out rebootRequired);
            string installationStatus = InstallationStatus(sol, successful, rebootRequired);
            string note = GetInstallationNotes(sol);
            string comment = InstallationComment(sol, installRetCodeString, successful, rebootRequired);
            // Only the version is encoded here. softpaqLinks, the status, the comment and the note
            // arrive as HTML built by the helpers.
            _resultsHtml.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td></tr>\n", softpaqLinks, HttpUtility.HtmlEncode(sol.Info.Version), installationStatus,comment, note);
        }

        /// <summary>
        /// Only items whose ContentTypes include the Uwp flag get the notes link; all others get an
        /// empty notes cell.
        /// </summary>
        private string GetInstallationNotes(SolutionSoftpaq s)
        {
            string url = string.Format("<a href=\"{0}\" Target=\"_blank\">{1}</a>", IXVEVO.ImageAssistant.ImagePal.ViewModels.Recommendation.UwpUrl, Resources.Strings.INSTALL_NOTES_UWP);
            if (s.Info.ContentTypes.HasFlag(Solution.ContentType.Uwp))
                return url;
            return string.Empty;
        }

        /// <summary>
        /// The advisory row goes directly after the item's own row. An empty but non-null array
        /// still yields the heading with an empty list.
        /// </summary>
        protected virtual void BuildHtmlAdvisoriesRow(SolutionSoftpaq sol)
        {
            if (sol.Info.Advisories != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("<div style=\"margin-left:20px\">{0}</div>", Resources.Strings.ADVISORIES);
                BuildHtmlAdvisories(sb, sol.Info.Advisories);
                // colspan is set to the column count so the advisory row spans the whole table.
                _resultsHtml.AppendFormat("<tr><td colspan=\"{0}\">{1}</td></tr>", DownloadedAndInstalledSolutionsCols.Length, sb.ToString());
            }
        }

        /// <summary>
        /// Each document becomes one list item holding its encoded title, wrapped in a link only
        /// when WebLink returns a non-empty value.
        /// </summary>
        private void BuildHtmlAdvisories(StringBuilder sb, CDSPlusDoc[] docs)
        {
            if (docs is null)
            {
                return;
            }

            sb.Append("<ul style='margin:0; list-style-type:none; padding-left:30px'>");
            foreach (var doc in docs)
            {
                string title = HttpUtility.HtmlEncode(doc.FullTitle);
                string url = doc.WebLink();
                if (!string.IsNullOrEmpty(url))
                {
                    title = string.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", HttpUtility.HtmlAttributeEncode(url), title);
                }
                sb.AppendFormat("<li>{0}</li>", title);
            }
            sb.Append("</ul>");
        }

        /// <summary>
        /// isSilent is accepted but this body does not read it.
        /// </summary>
        public virtual void BuildHtmlResults(SolutionsHTMLReport report, List<SolutionSoftpaq> solutions, bool isSilent = false)
        {
            // Reset on each call, so an empty or null list gives an empty table body and no rows
            // carry over from an earlier call.
            _resultsHtml = new StringBuilder();

            if (solutions.IsNullOrEmpty())
            {
                return;
            }

            // Category rows are written only when the category differs from the previous item, so
            // items should arrive grouped by category. Otherwise the same caption appears more
            // than once.
            string category = string.Empty;

            foreach (var s in solutions)
            {
                // The name and id appear only when Url is set, so an item without a Url shows at
                // most the bracketed links in its first cell, or nothing.
                string softpaqLinks = string.Empty;
                // category starts as an empty string, so a first item with an empty category gets
                // no caption row, while a null category differs and gets an empty caption.
                if (s.Info.Category != category)
                {
                    // write html category captions
                    BuildHtmlResultsNewCategory(s.Info.Category);
                    category = s.Info.Category;
                }

                // create softpaq links for the solution
                if (s.Info.Url.IsNotNullOrEmpty())
                {
                    string softpaqUrl = s.Info.Url.Contains("://") ? s.Info.Url : "https://" + s.Info.Url;
                    softpaqLinks = HttpUtility.HtmlEncode(s.Info.Name) + "<br>" + string.Format("<span class=\"softpaqId\"><a href=\"{0}\" Target=\"_blank\">{1}</a></span>", HttpUtility.HtmlAttributeEncode(softpaqUrl), HttpUtility.HtmlEncode(s.Info.Id));
                }

                // add Release Notes URL
                if (s.Info.ReleaseNotesUrl.IsNotNullOrEmpty())
                {
                    // Three non-breaking spaces go only between links, so the cell never starts
                    // with a separator.
                    if (softpaqLinks.IsNotNullOrEmpty())
                    {
                        softpaqLinks += "&nbsp;&nbsp;&nbsp;";
                    }
                    softpaqLinks += string.Format("<span class=\"releaseNotes\">[<a href=\"{0}\" Target=\"_blank\">{1}</a>]</span>",
                                                        HttpUtility.HtmlAttributeEncode(s.Info.ReleaseNotesUrl.Contains("://") ? s.Info.ReleaseNotesUrl : "https://" + s.Info.ReleaseNotesUrl),
                                                        "Notes");
                }

                // add CVA URL
                if (!string.IsNullOrEmpty(s.Info.CvaUrl))
                {
                    if (!string.IsNullOrEmpty(softpaqLinks))
                    {
                        softpaqLinks += "&nbsp;&nbsp;&nbsp;";
                    }
                    softpaqLinks += string.Format("<span class=\"cvaField\">[<a href=\"{0}\" Target=\"_blank\">{1}</a>]</span>",
                                                        HttpUtility.HtmlAttributeEncode(s.Info.CvaUrl.Contains("://") ? s.Info.CvaUrl : "https://" + s.Info.CvaUrl),
                                                        "CVA");
                }

                //add uwp url
                if (s.Info.ContentTypes.HasFlag(Solution.ContentType.Uwp) && !string.IsNullOrEmpty(IXVEVO.ImageAssistant.ImagePal.ViewModels.Recommendation.UwpUrl) && !string.IsNullOrEmpty(softpaqLinks))
                {
                    softpaqLinks += "&nbsp;&nbsp;&nbsp;";
                    softpaqLinks += string.Format("<span class=\"uwpField\">[<a href=\"{0}\" Target=\"_blank\">{1}</a>]</span>", IXVEVO.ImageAssistant.ImagePal.ViewModels.Recommendation.UwpUrl, Resources.Strings.APP_TYPE_UWP);
                }

                // The result row is appended before the advisory row, keeping each item's
                // advisories right under it.
                BuildHtmlResultsNewRow(s, softpaqLinks);

                BuildHtmlAdvisoriesRow(s);
            }
        }


        /// <summary>
        /// Writes a caption row spanning all columns, with the encoded category text, styled by the
        /// SolutionTableSeparator class.
        /// </summary>
        protected virtual void BuildHtmlResultsNewCategory(string category)
        {
            _resultsHtml.AppendFormat("<tr><td colspan=\"{0}\" class=\"SolutionTableSeparator\">{1}</td></tr>\n", DownloadedAndInstalledSolutionsCols.Length, HttpUtility.HtmlEncode(category));
        }

        /// <summary>
        /// Returns the comment cell. Most statuses map to one encoded resource message, and only a
        /// completed install looks at the flags and the return code text.
        /// </summary>
        protected string InstallationComment(SolutionSoftpaq sol, string installRetCodeString, bool successful, bool rebootRequired)
        {
            var installationComment = string.Empty;
            // UNKNOWN and any status not listed below give an empty comment.
            if (sol.InstallationStatus != Solution.InstallStatus.INSTALL_UNKNOWN)
            {
                if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_PREREQ_NOT_MET)
                {
                    installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.ERR_INSTALL_PREREQ_NOT_MET));
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_SKIPPED_NO_INSTALL_CMD)
                {
                    installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.ERR_INSTALL_CMD_CREATE_FAILED));
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_SILENT_INSTALL_NOT_SUPPORTED)
                {
                    installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.REQUIRED_INTERACTIVE_INSTALLATION));
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_TIMED_OUT)
                {
                    installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.ERR_SOFTPAQ_INSTALLATION_TIMED_OUT));
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_COMPLETED)
                {
                    // A completed install with an empty or whitespace return code string gets no
                    // comment, even though the status column still says pass or fail.
                    if (!string.IsNullOrWhiteSpace(installRetCodeString))
                    {
                        // The order matches InstallationStatus: reboot first, then success, then
                        // failure, so a reboot-required pass shows the reboot message, not the
                        // spacer.
                        if (rebootRequired)
                        {
                            installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.INSTALL_STATUS_PASS_REBOOT_REQUIRED));
                        }
                        else if (successful)
                        {
                            // A successful install shows a spacer rather than leaving the cell
                            // empty.
                            installationComment = ReportHTML.SPACE;
                        }
                        else
                        {
                            // A failed completed install shows the return code text itself,
                            // encoded, as its comment.
                            installationComment = string.Format(HttpUtility.HtmlEncode(installRetCodeString));
                        }
                    }
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_SKIPPED_BEAM_ENABLED)
                {
                    installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.INSTALL_SKIPPED_BEAM_ENABLED));
                }
                else if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_SKIPPED_BIOS_LOCKED)
                {
                    installationComment = string.Format(HttpUtility.HtmlEncode(Resources.Strings.ERR_INSTALL_BIOS_LOCKED));
                }
            }

            return installationComment;
        }

        /// <summary>
        /// Builds the status cell from the item's install status. A completed install becomes
        /// pass-with-more-info, pass or fail, and anything else becomes fail or skipped depending
        /// on IsSSMCompliant.
        /// </summary>
        private string InstallationStatus(SolutionSoftpaq sol, bool successful, bool rebootRequired)
        {
            string installationStatus;
            if (sol.InstallationStatus == Solution.InstallStatus.INSTALL_COMPLETED)
            {
                // Reboot-required is tested before success, so it is shown as a pass with more
                // info whatever the successful flag says.
                if (rebootRequired)
                {
                    installationStatus = string.Format(ReportHTML.COMMENT_STATUS_FMT, ReportHTML.ITEM_GOOD, Resources.Strings.INSTALL_STATUS_PASS_MORE_INFO);
                }
                else if (successful)
                {
                    installationStatus = string.Format(ReportHTML.COMMENT_STATUS_FMT, ReportHTML.ITEM_GOOD, Resources.Strings.INSTALL_STATUS_PASS);
                }
                else
                {
                    installationStatus = string.Format(ReportHTML.COMMENT_STATUS_FMT, ReportHTML.ITEM_ERROR, Resources.Strings.INSTALL_STATUS_FAIL);
                }
            }
            else if (sol.IsSSMCompliant)
            {
                installationStatus = string.Format(ReportHTML.COMMENT_STATUS_FMT, ReportHTML.ITEM_ERROR, Resources.Strings.INSTALL_STATUS_FAIL);
            }
            else
            {
                installationStatus = string.Format(ReportHTML.COMMENT_STATUS_FMT, ReportHTML.ITEM_WARNING, Resources.Strings.SKIPPED);
            }

            return installationStatus;
        }
    }
}
