using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The parts of the knowledge base that meet the solutions and recommendations of an analysis.
    /// </summary>
    public partial class KnowledgeBase
    {
        /// <summary>
        /// A knowledge base item tied to the recommendation it is about.
        /// </summary>
        public class KBItem
        {
            [XmlIgnore]
            public Recommendation Recommendation { get; set; }
        }

        public partial class KBSoftpaq : KBItem
        {
            /// <summary>
            /// Whether the rule is about the solution's SoftPaq (by SoftPaq ID, in any case).
            /// </summary>
            public bool IsMatched(Solution solution)
            {
                return !string.IsNullOrEmpty(Id) && string.Equals(Id.Trim(), solution?.Info?.Id, StringComparison.OrdinalIgnoreCase);
            }
        }

        public partial class KBDriver
        {
            /// <summary>
            /// The SoftPaqs that bring the driver a rule adds.
            /// </summary>
            public KBSolutions Solutions { get; set; }
        }

        public class KBSolutions
        {
            [XmlElement("UpdateInfo")]
            public Solution.UpdateInfo[] UpdatesInfo { get; set; }
        }

        /// <summary>
        /// The solutions in install order: those with the higher knowledge base install sequence
        /// first, the others (sequence 0) after them in their own order.
        /// </summary>
        public static List<SolutionSoftpaq> SortByKbInstallSequence(List<SolutionSoftpaq> solutions)
        {
            KBSoftpaq[] kbs = Items?.Softpaqs ?? new KBSoftpaq[0];
            return solutions.OrderByDescending(sol => kbs.Where(kb => kb.IsMatched(sol)).Select(kb => kb.InstallSequence).DefaultIfEmpty(0).Max()).ToList();
        }
    }
}
