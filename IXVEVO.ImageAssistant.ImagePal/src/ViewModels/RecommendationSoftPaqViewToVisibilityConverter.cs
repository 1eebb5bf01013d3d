/*
 * Shows an element only for the first recommendation of each softpaq group in the analyze-image
 * recommendations list. It collapses the element for the rest of the group and for any value that
 * is not a Recommendation.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public sealed class RecommendationSoftpaqViewToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;

            Recommendation rec = value as Recommendation;
            if (rec != null)
            {
                // A SoftpaqIdAsInt of 0 is never grouped and stays collapsed.
                if (rec.SoftpaqIdAsInt == 0)
                {
                    return visibility;
                }

                //get the recommendation that has the same SoftpaqId and is first in list
                var sameSoftpaqItems = ViewModels.ViewModelLocator.Locator.RecommendationsAnalyzeImage.Recommendations.Items.Where(r => r.SoftpaqIdAsInt == rec.SoftpaqIdAsInt).ToList();
                // Position follows Items order. With three recommendations sharing id 7, only the
                // earliest yields Visible. A rec not found in Items gets -1 and stays collapsed.
                if (sameSoftpaqItems.IndexOf(rec) == 0)
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }     
}
