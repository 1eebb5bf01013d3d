using System.Collections.Generic;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// Which comparison results a grid shows: items only in the target, only in the reference,
    /// in both and different (also out of date or with a warning), in both and the same.
    /// </summary>
    public class CompareFilter
    {
        public const string COLUMN = "CompareResultType";

        public bool InTarget { get; set; }
        public bool InBase { get; set; }
        public bool BothDiff { get; set; }
        public bool BothSame { get; set; }

        /// <summary>
        /// The row filter for a table whose results are in column (CompareResultType when null):
        /// "CompareResultType IN (...)"; "true" when every kind is shown, "false" when none is.
        /// </summary>
        public string Generate(string column)
        {
            if (InTarget && InBase && BothDiff && BothSame)
            {
                return "true";
            }

            var results = new List<int>();
            if (InTarget) results.Add((int)CompareResultType.OnlyInTarget);
            if (InBase) results.Add((int)CompareResultType.OnlyInBase);
            if (BothDiff)
            {
                results.Add((int)CompareResultType.BothDiff);
                results.Add((int)CompareResultType.OutOfDate);
                results.Add((int)CompareResultType.Warning);
            }
            if (BothSame) results.Add((int)CompareResultType.BothSame);

            return results.Count == 0 ? "false" : $"{column ?? COLUMN} IN ({string.Join(",", results)})";
        }
    }
}
