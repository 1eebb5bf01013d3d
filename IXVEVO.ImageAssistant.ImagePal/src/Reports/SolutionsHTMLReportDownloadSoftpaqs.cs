/*
 * Renders an HTML table of downloaded SoftPaq solutions on top of SolutionsHTMLReport, writing to
 * the given file stream. SuccessfullyDownloadedSolutions orders the solutions by install sequence,
 * writes one row per distinct upper-cased Id that has components and a recommendation, and returns
 * the solutions it wrote. Each row's cells come from the overridden
 * DownloadedSolutionTableRowEntry, in the same order as the eight headers in
 * DownloadedSolutionsCols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using T = IXVEVO.ImageAssistant.ImagePal.Resources.Strings;
using System.Windows;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.WhatIfViewModel;
using System.Web;

namespace IXVEVO.ImageAssistant.ImagePal.Reports
{
    public class SolutionsHTMLReportDownloadSoftpaqs : SolutionsHTMLReport
    {
        /// <summary>
        /// Hands the column headers to the base class, which StartTable later receives again.
        /// </summary>
        public SolutionsHTMLReportDownloadSoftpaqs(FileStream fs) : base(fs, DownloadedSolutionsCols, null)
        {
        }
        /// <summary>
        /// Cells must stay in step with DownloadedSolutionsCols: adding or reordering a TableCell
        /// call needs the matching header change. The first cell holds the name, linked when
        /// SolutionNameLink returns a URL, with the Id below it, linked to local release notes when
        /// available.
        /// </summary>
        protected override void DownloadedSolutionTableRowEntry(int row, SolutionSoftpaq sol, string solId, string compsHTML, JobOperation jobOperation)
        {
            string version;
            string url;
            string releaseNotesUrl;

            // default to recommended version if available
            version = sol.TheRecommendation.ReferenceVersion;
            // Falls back to the package's own version when the recommendation gives none; for
            // example, an empty ReferenceVersion shows Info.Version.
            if (string.IsNullOrEmpty(version)) version = sol.Info.Version;

            url = SolutionNameLink(sol, jobOperation);
            if (url == null)
                TableCellStart(sol.Info.Name, false);
            else
            {
                TableCellStart(string.Empty, false);
                WriteLink(sol.Info.Name, url);
            }

            WriteNewLine();
            releaseNotesUrl = LocalReleaseNotesLink(sol);
            if (releaseNotesUrl == null)
                WriteLine(solId);
            else
                WriteLink(solId, releaseNotesUrl);

            TableCellEnd();
            TableCell(compsHTML, false, false);
            TableCell(version, false);
            TableCell(sol.Info.ReleaseType, false);
            TableCell(sol.Info.SSMCompliant, false);
            TableCell(sol.Info.ContentTypes.HasFlag(Solution.ContentType.Uwp) ? ReportHTML.CHECKMARK : string.Empty, false, false);
            // Uses the override when it is non-null, otherwise CVASilentInstall, otherwise an
            // empty cell.
            TableCell(sol.CVASilentInstallOverride == null ? sol.CVASilentInstall == null ? string.Empty : sol.CVASilentInstall : sol.CVASilentInstallOverride, false);
            // Only UWP content gets an install-notes link; other solutions get an empty last cell.
            if (sol.Info.ContentTypes.HasFlag(Solution.ContentType.Uwp))
            {
                TableCellStart(string.Empty, false);
                WriteLink(Strings.INSTALL_NOTES_UWP, Recommendation.UwpUrl);
                TableCellEnd();
            }
            else
                TableCell(string.Empty, false);
        }       

        private static string[] DownloadedSolutionsCols = new string[]
        {
            Strings.SOLUTION,
            Strings.COMPONENT,
            Strings.LIST_HDR_VERSION,
            Strings.LIST_HDR_RELEASE_TYPE,
            Strings.LIST_HDR_SSM_COMPLIANT,
            Strings.APP_TYPE_UWP,
            Strings.LIST_HDR_SILENT_INSTALL,
            Strings.LIST_HDR_INSTALL_NOTES,
        };

         /// <summary>
         /// Returns null, not an empty array, when the list is empty.
         /// </summary>
         public override SolutionSoftpaq[] SuccessfullyDownloadedSolutions(List<SolutionSoftpaq> solutions, JobOperation jobOperation)
        {
            if (solutions.Count <= 0 || DownloadedSolutionsCols == null)
                return null;

            if (jobOperation == JobOperation.DownloadAndInstall)
            {
                // row background based on install status
                int numInstalledSoftpaqs;
                int numInstalledAndRebootSoftpaqs;
                SuccessfullyDownloadedAndInstalledSolutions(solutions, out numInstalledSoftpaqs, out numInstalledAndRebootSoftpaqs);
            }

            // what if special where some softpaq downloads failed and some succeeded
            //    show solutions with at least one component prepared for install

            this.StartTable(SolutionsHTMLReportDownloadSoftpaqs.DownloadedSolutionsCols);

            List<string> usedComponents = new List<string>();
            List<SolutionSoftpaq> usedSolutions = new List<SolutionSoftpaq>();
            // Passed by ref to TableRowStart, and the value it leaves is what the row entry
            // receives.
            int row = 0;

            // sort solutions by TheRecommendation.InstallSequence, descending
            foreach (var sol in solutions.OrderByDescending(i => i.TheRecommendation?.InstallSequence))
            {
                // Descending order puts solutions with a null InstallSequence last. An Id is
                // marked as used only after its row is written, so a skipped solution does not
                // block a later one with the same Id. Solutions with an empty Id are never
                // written.
                if (!string.IsNullOrEmpty(sol.Info.Id) && (!usedComponents.Contains(sol.Info.Id.ToUpper())))
                {
                    // Components are collected against the whole solution list, not only the
                    // current solution.
                    List<string> components = this.ComponentsFromSolution(sol, solutions);
                    StringBuilder sb = new StringBuilder();
                    foreach (string comp in components)
                    {
                        if (sb.Length != 0)
                            sb.Append(ReportHTML.NEW_LINE);

                        // Each name is HTML-encoded and joined by NEW_LINE; for example, "A&B" and
                        // "C" become "A&amp;B", then NEW_LINE, then "C".
                        sb.Append(HttpUtility.HtmlEncode(comp));
                    }

                    // A row needs at least one component and a recommendation; otherwise the
                    // solution is left out of both the table and the result.
                    if (sb.Length > 0 && sol.TheRecommendation != null)
                    {
                        string solId = sol.Info.Id.ToUpper();

                        this.TableRowStart(ref row);
                        this.DownloadedSolutionTableRowEntry(row, sol, solId, sb.ToString(), jobOperation);
                        this.TableRowEnd();

                        usedComponents.Add(solId);
                        usedSolutions.Add(sol);
                    }
                }
            }

            this.EndTable();

            // Returns null when no row was written, even though an empty table has already been
            // emitted.
            if (usedSolutions.Count > 0)
                return (usedSolutions.ToArray());
            else
                return null;
        }
    }

}
