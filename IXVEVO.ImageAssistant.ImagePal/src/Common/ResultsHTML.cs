using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The HTML report of an analysis: where the compared configurations came from, the overall
    /// ratings, and the sections the summaries write.
    /// </summary>
    public class ResultsHTML : ReportHTML
    {
        public ResultsHTML(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// The target and reference configurations the results compare.
        /// </summary>
        public void ConfigurationSources(string targetLabel, string target, string referenceLabel, string reference)
        {
            StartResourcesTable();
            WriteLine(string.Format(PROPERTY_ROW_FMT, Encode(targetLabel), string.Empty, Encode(target)));
            WriteLine(string.Format(PROPERTY_ROW_FMT, Encode(referenceLabel), string.Empty, Encode(reference)));
            EndResourcesTable();
        }

        /// <summary>
        /// The overall quality and security ratings, in the colours of their states.
        /// </summary>
        public void OverallResults(CompareResultOverallType quality, CompareResultOverallType security)
        {
            StartResourcesTable();
            WriteLine(string.Format(PROPERTY_ROW_FMT, "Quality", string.Empty, Rating(quality)));
            WriteLine(string.Format(PROPERTY_ROW_FMT, "Security", string.Empty, Rating(security)));
            EndResourcesTable();
        }

        public void AddCardSubSectionLabel(string label)
        {
            WriteLine($"<div class=\"subSection\">{Encode(label)}</div>");
        }

        private static string Rating(CompareResultOverallType rating)
        {
            switch (rating)
            {
                case CompareResultOverallType.Error:
                    return string.Format(COMMENT_STATUS_FMT, ITEM_ERROR, Encode(Strings.ERROR));
                case CompareResultOverallType.Warning:
                    return string.Format(COMMENT_STATUS_FMT, ITEM_WARNING, Encode(Strings.AT_RISK));
                default:
                    return string.Format(COMMENT_STATUS_FMT, ITEM_GOOD, Encode(Strings.OK));
            }
        }
    }
}
