using IXVEVO.ImageAssistant.ImagePal.Resources;

using System.Data;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Provides constants and functions related to comparing recommendations.
    /// </summary>
    public class CompareResult
    {
        /// <summary>
        /// Name of the compare result type column.
        /// </summary>
        public const string COL_COMPARE_RESULT_TYPE = "CompareResultType";


        /// <summary>
        /// Add columns related to comparisons and results to the given table.
        /// </summary>
        /// <param name="table">Table to add columns to.</param>
        internal static void AddDataColumns(DataTable table) {
            // Every column is added in one AddRange call, so a table that already has this column
            // makes the whole call fail. Call this once per table.
            DataColumn[] columns = new DataColumn[] {
                // The type of result of a comparison.
                new DataColumn(COL_COMPARE_RESULT_TYPE, typeof(int))
            };
            table.Columns.AddRange(columns);
        }

        /// <summary>
        /// Join target configuration string and reference configuration string so to use as a ToolTip text
        /// </summary>
        /// <param name="target">Target versions,such as 120 (4.4.3B)</param>
        /// <param name="reference">Reference versions,such as 120 (4.4.3B)</param>
        /// <returns>"Target configuration: <target>\nReference configuration: <reference>"</returns>
        internal static string JoinTargetAndReference(string target, string reference) {
            // A null side prints as an empty value. For example, ("120 (4.4.3B)", null) gives the
            // target label and "120 (4.4.3B)" on the first line, then the reference label followed
            // by nothing on the second.
            return string.Format("{0}: {1}\n{2}: {3}", Strings.LIST_HDR_TARGET_CONFIG2, (target == null) ? string.Empty : target, Strings.LIST_HDR_REFERENCE_CONFIG2, (reference == null) ? string.Empty : reference);
        }
    }
}
