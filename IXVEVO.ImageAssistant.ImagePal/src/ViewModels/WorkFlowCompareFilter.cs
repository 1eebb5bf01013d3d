using System.Collections.Generic;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The compare results the result tabs of a workflow show: those of CompareFilter, and the
    /// rows to act on that the summary's counts ask the tabs for (yellow bang, out of date).
    /// </summary>
    public class WorkFlowCompareFilter : CompareFilter
    {
        public bool YellowBang { get; set; }

        public bool OutOfDate { get; set; }

        public void UnselectAll()
        {
            InTarget = InBase = BothDiff = BothSame = YellowBang = OutOfDate = false;
        }

        /// <summary>
        /// The row filter of the results tables (on the column, CompareResultType without one).
        /// </summary>
        public string RowFilter(string column)
        {
            string filter = Generate(column);
            var results = new List<int>();
            if (YellowBang) results.Add((int)CompareResultType.YellowBang);
            if (OutOfDate) results.Add((int)CompareResultType.OutOfDate);
            if (filter == "true" || results.Count == 0)
            {
                return filter;
            }

            string more = $"{column ?? COLUMN} IN ({string.Join(",", results)})";
            return filter == "false" ? more : $"({filter}) OR ({more})";
        }
    }
}
