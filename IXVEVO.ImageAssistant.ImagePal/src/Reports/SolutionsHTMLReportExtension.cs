/*
 * Builds one report card holding a two-column table that pairs each softpaq solution with its
 * return codes. The loop skips entries that are not softpaqs, entries with no id, and ids already
 * written. For each remaining entry that has codes, it writes one row. That row has the name, then
 * the uppercased id linked to the local release notes, then the codes joined by the report's line
 * separator. StartCard and StartTable open the structure before the loop, and EndTable and EndCard
 * close it afterwards.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVEVO.ImageAssistant.ImagePal.Reports
{
    public static class SolutionsHTMLReportExtension
    {
        public static void WriteReturnCodesCard(this SolutionsHTMLReport htmlReport, List<SolutionSoftpaq> solutions)
        {
            htmlReport.StartCard(Resources.Strings.SOFTPAQ_ERROR_CODE, "");
            htmlReport.StartTable(new string[] { Resources.Strings.SOLUTION, Resources.Strings.LIST_HDR_ERROR_CODE });
            List<string> processedSoftpaqIds = new List<string>();
            int row = 0;

            foreach (var s in solutions)
            {
                // Ids are compared in upper case, so "sp123" and "SP123" produce a single row.
                if (string.IsNullOrEmpty(s.Info.Id) || processedSoftpaqIds.Contains(s.Info.Id.ToUpper()))
                    continue;
                if (s.Type != Solution.SolutionType.Softpaq)
                    continue;

                StringBuilder sb = new StringBuilder();
                if (s.CVAReturnCodes != null && s.CVAReturnCodes.Count() > 0)
                {
                    foreach (var code in s.CVAReturnCodes)
                    {
                        // The separator goes only between codes, so codes 1 and 2 become "1",
                        // separator, "2".
                        if (sb.Length > 0) { sb.Append(ReportHTML.NEW_LINE); }
                        sb.Append(code);
                    }

                    // Table row start
                    htmlReport.TableRowStart(ref row);
                    // Table cell1: write Description & SoftpaqID
                    htmlReport.TableCellStart(s.Info.Name, false);
                    htmlReport.WriteNewLine();

                    htmlReport.WriteLink(s.Info.Id.ToUpper(), htmlReport.LocalReleaseNotesLink(s));
                    htmlReport.TableCellEnd(false);
                    // Table cell2: write return code
                    htmlReport.TableCell(sb.ToString());
                    // Table Row End
                    htmlReport.TableRowEnd();
                    // An id is recorded only once its row is written, so an earlier entry without
                    // codes does not block a later one that has them.
                    processedSoftpaqIds.Add(s.Info.Id.ToUpper());
                }
            }

            // The table and card are closed even when no row was written.
            htmlReport.EndTable();
            htmlReport.EndCard();
        }
    }


}
