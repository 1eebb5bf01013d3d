using System;
using System.Linq;
namespace IXVEVO.ImageAssistant.ImagePal.ViewModels {
    public static class RecommendationSubCategoryMethods {
        private struct CVASubCategoryMap {
            public readonly RecommendationSubCategory RecommendationSubCategory;
            public readonly string[] CvaPatterns;
            public CVASubCategoryMap(RecommendationSubCategory recSubCat, params string[] cvaPatterns) {
                RecommendationSubCategory = recSubCat;
                CvaPatterns = cvaPatterns;
            }
        }
        /// <summary>
        /// ToCvaPatterns takes the first entry with a matching subcategory, so each subcategory
        /// should appear here only once. A subcategory missing from this list falls back to its
        /// enum name as its only pattern.
        /// </summary>
        private static readonly CVASubCategoryMap[] CvaSubCategoryMapList = new CVASubCategoryMap[] {
            new CVASubCategoryMap(RecommendationSubCategory.Graphics, "Display", "Graphics" ),
            new CVASubCategoryMap(RecommendationSubCategory.Chipset, "Chipset" ),
            new CVASubCategoryMap(RecommendationSubCategory.Audio, "Audio" ),
            new CVASubCategoryMap(RecommendationSubCategory.InputDevices, "Keyboard", "Mouse", "Input" ),
            new CVASubCategoryMap(RecommendationSubCategory.Enabling, "Enabling" ),
            new CVASubCategoryMap(RecommendationSubCategory.Network, "Network" ),
            new CVASubCategoryMap(RecommendationSubCategory.Storage, "Storage" ),
            new CVASubCategoryMap(RecommendationSubCategory.Controller, "Controller" ),
        };

        /// <summary>
        /// Converts a RecommendationSubCategory value into its localized string representation.
        /// </summary>
        /// <param name="subCat">The RecommendationSubCategory value to convert.</param>
        /// <returns>A localized string representing the RecommendationSubCategory value, or an empty string if no match is found.</returns>
        public static string ToLocalizedString(this RecommendationSubCategory subCat) {
            // These are fixed English literals, not resource lookups. Any value without a case,
            // including undefined enum values, yields an empty string.
            switch(subCat) {
                case RecommendationSubCategory.Graphics:
                    return "Graphics";
                case RecommendationSubCategory.Chipset:
                    return "Chipset";
                case RecommendationSubCategory.Audio:
                    return "Audio";
                case RecommendationSubCategory.InputDevices:
                    return "Input Devices";
                case RecommendationSubCategory.Enabling:
                    return "Enabling";
                case RecommendationSubCategory.Network:
                    return "Network";
                case RecommendationSubCategory.Storage:
                    return "Storage";
                case RecommendationSubCategory.Controller:
                    return "Controller";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Retrieves the CVA patterns associated with the given subcategory.
        /// </summary>
        /// <param name="subCategory">The subcategory for which to retrieve CVA patterns.</param>
        /// <returns>An array of CVA patterns associated with the subcategory.</returns>
        public static string[] ToCvaPatterns(this RecommendationSubCategory subCategory) {
            // Retrieve a map entry from CvaSubCategoryMapList that matches the given RecommendationSubCategory.
            var entry = CvaSubCategoryMapList.FirstOrDefault(m => m.RecommendationSubCategory == subCategory);
            // If a matching entry is found, return its CvaPatterns. Otherwise, return an array containing subCategory string.
            return entry.CvaPatterns ?? new string[] { subCategory.ToString() };
        }
        /// <summary>
        /// Determines whether a CVA category matches any of the specified subcategories.
        /// </summary>
        /// <param name="cvaCategory">The CVA category to check.</param>
        /// <param name="subCategories">An array of subcategories to check against.</param>
        /// <returns><c>true</c> if the CVA category matches any of the subcategories; otherwise, <c>false</c>.</returns>
        public static bool MatchesCvaSubCategory(this string cvaCategory, RecommendationSubCategory[] subCategories) {
            // If cvaCategory is null or empty or subCategories is null or empty , return true.
            if (string.IsNullOrEmpty(cvaCategory) || subCategories == null || subCategories.Length == 0) {
                // A missing category or an empty filter means no filtering, so every item is
                // treated as a match.
                return true;
            }

            // The first hit wins and the order does not matter. For example, "Storage Controller"
            // matches both the Storage and the Controller filters.
            foreach (var subCat in subCategories) {
                // Convert subcategory to CVA patterns and iterate over each pattern.
                foreach(var pattern in subCat.ToCvaPatterns()) {
                    // This is a case-insensitive substring test, not an equality test. For
                    // example, "Graphics Display Driver" matches the Graphics subcategory through
                    // either of its patterns.
                    if (cvaCategory.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0) {
                        // Return true if the CVA category contains the pattern.
                        return true;
                    }
                }
            }
            // Return false if previous loop ends without returning true.
            return false;
        }
    }
}
