using System.Collections.Generic;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Compares recommendations by component, reference version and SoftPaq link, and by target
    /// version and category when their flags are set. Sorting orders them by SoftPaq link.
    /// </summary>
    public class RecommendationComparer : IEqualityComparer<Recommendation>, IComparer<Recommendation>
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="cmpTargetVersion">Whether set version comparison</param>
        /// <param name="cmpCategory">Whether set category comparison</param>
        public RecommendationComparer(bool cmpTargetVersion, bool cmpCategory) {
            // These flags also shape GetHashCode, so hash and equality must use the same
            // instance's settings.
            CmpTargetVersion = cmpTargetVersion;
            CmpCategory = cmpCategory;
        }
        /// <summary>
        /// whether compare Category
        /// </summary>
        public bool CmpCategory { get; }
        /// <summary>
        /// whether compare target version
        /// </summary>
        public bool CmpTargetVersion { get; }

        /// <summary>
        /// Compares two recommendations.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>0 if x and y are equal, less than 0 if x is less than y, or greater than 0 if x is greater than y.</returns>
        public int Compare(Recommendation x, Recommendation y) {
            // A null item or a null link text sorts first.
            if (x?.SolutionUriText == null || y?.SolutionUriText == null) {
                // Return less than, equal or greater than
                return (x?.SolutionUriText == null ? 0 : 1) - (y?.SolutionUriText == null ? 0 : 1);
            }

            // Items that are equal under this comparer's flags sort as equal, even if their
            // SolutionUriText differs in surrounding spaces.
            if (Equals(x, y)) {
                return 0;
            }

            // Ordinal comparison of the trimmed text, so the order is case-sensitive and does
            // not depend on culture.
            return string.Compare(x.SolutionUriText.Trim(), y.SolutionUriText.Trim(), System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to another System.Object.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>true if x and y are equal, otherwise false</returns>
        public bool Equals(Recommendation x, Recommendation y) {
            if (x == null && y == null) {
                return true;
            }

            if (x == null || y == null) {
                return false;
            }

            // Values are compared after trimming, so surrounding spaces never make two items
            // differ. Component, ReferenceVersion and SolutionUriText are always compared.
            // TargetVersion and Category are compared only when their flags are set.
            if (x.Component.Trim() == y.Component.Trim()
                && (!CmpTargetVersion || x.TargetVersion.Trim() == y.TargetVersion.Trim())
                && x.ReferenceVersion.Trim() == y.ReferenceVersion.Trim()
                && x.SolutionUriText.Trim() == y.SolutionUriText.Trim()
                && (!CmpCategory || x.Category.Trim() == y.Category.Trim()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="r">The System.Object for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(Recommendation r) {
            int htargetVersion = (CmpTargetVersion) ? r.TargetVersion.Trim().GetHashCode() : -1;
            int hcomponent = r.Component.Trim().GetHashCode();
            int hreferenceVersion = r.ReferenceVersion.Trim().GetHashCode();
            int hSolutionUriText = r.SolutionUriText.Trim().GetHashCode();
            // Values are combined with XOR, so equal items under Equals always produce equal
            // hashes.
            return hcomponent ^ htargetVersion ^ hreferenceVersion ^ hSolutionUriText;
        }
    }
}
