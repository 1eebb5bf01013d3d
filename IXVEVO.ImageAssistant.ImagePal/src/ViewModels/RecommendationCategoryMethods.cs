using System;
using System.Linq;
using System.Text.RegularExpressions;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public static class RecommendationCategoryMethods
    {
        /// <summary>
        /// The text a category is shown with, which is also the Category text of a recommendation.
        /// </summary>
        public static string ToLocalizedString(this RecommendationCategory category)
        {
            switch (category)
            {
                case RecommendationCategory.BIOS:
                    return Strings.BIOS;
                case RecommendationCategory.BIOSSettings:
                    return Strings.BIOS_CONFIGURATION;
                case RecommendationCategory.Drivers:
                    return Strings.DRIVERS;
                case RecommendationCategory.Firmware:
                    return Strings.FIRMWARE;
                case RecommendationCategory.Software:
                    return Strings.SOFTWARE;
                case RecommendationCategory.QFEs:
                    return Strings.QFES;
                case RecommendationCategory.DPBDrivers:
                    return Strings.CATEGORY_DPBDRIVERS;
                case RecommendationCategory.Accessories:
                    return "Accessories";
                case RecommendationCategory.Extension:
                    return "Extension";
                case RecommendationCategory.DriverPack:
                    return "Driver Pack";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps a CVA category such as "Driver - Network", "BIOS" or "Dock - Firmware" to the
        /// recommendation category it is listed under, by the same tests as SolutionSoftpaq's
        /// IsFirmware, IsAccessories, IsDriverPack and IsDriver. An empty category maps to None
        /// and any other category to Software.
        /// </summary>
        public static RecommendationCategory CvaCategoryToRecommendationCategory(this string cvaCategory)
        {
            if (string.IsNullOrWhiteSpace(cvaCategory))
                return RecommendationCategory.None;

            string category = Regex.Replace(cvaCategory, @"\s+", "");
            if (category.Equals("firmware", StringComparison.OrdinalIgnoreCase) ||
                category.Equals("device-firmware", StringComparison.OrdinalIgnoreCase))
                return RecommendationCategory.Firmware;
            if (category.StartsWith("dock-", StringComparison.OrdinalIgnoreCase))
                return RecommendationCategory.Accessories;
            if (category.Equals("Manageability-DriverPack", StringComparison.OrdinalIgnoreCase))
                return RecommendationCategory.DriverPack;
            if (category.StartsWith("BIOS", StringComparison.OrdinalIgnoreCase))
                return RecommendationCategory.BIOS;
            if (category.Equals("driver", StringComparison.OrdinalIgnoreCase) ||
                category.StartsWith("driver-", StringComparison.OrdinalIgnoreCase))
                return RecommendationCategory.Drivers;
            return RecommendationCategory.Software;
        }

        public static bool IsAny(this RecommendationCategory category, params RecommendationCategory[] categories)
        {
            return categories != null && categories.Contains(category);
        }

        /// <summary>
        /// True when the category text (shown text or enum name) names one of the categories.
        /// </summary>
        public static bool IsAny(this string category, params RecommendationCategory[] categories)
        {
            return categories != null && categories.Any(c => category.IsEqualTo(c));
        }

        public static bool IsEqualTo(this string category, RecommendationCategory recommendationCategory)
        {
            return !string.IsNullOrEmpty(category) &&
                   (string.Equals(category, recommendationCategory.ToLocalizedString(), StringComparison.CurrentCultureIgnoreCase) ||
                    string.Equals(category, recommendationCategory.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The categories as the recommendation lists show them.
    /// </summary>
    public static class RecommendationCategoryList
    {
        /// <summary>
        /// The shown text of every category but None.
        /// </summary>
        public static string[] ToArray()
        {
            return Enum.GetValues(typeof(RecommendationCategory)).Cast<RecommendationCategory>()
                .Where(c => c != RecommendationCategory.None)
                .Select(c => c.ToLocalizedString())
                .ToArray();
        }

        /// <summary>
        /// The category a category text names; None for a text that names none.
        /// </summary>
        public static RecommendationCategory ToEnum(string category)
        {
            return Enum.GetValues(typeof(RecommendationCategory)).Cast<RecommendationCategory>()
                .FirstOrDefault(c => c != RecommendationCategory.None && category.IsEqualTo(c));
        }
    }
}
