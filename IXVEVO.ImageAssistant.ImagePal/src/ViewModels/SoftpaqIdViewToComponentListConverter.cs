/*
 * Maps a softpaq id to the list of recommendations grouped under that id in the analyze-image view
 * model's component dictionary.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Collections.Generic;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public sealed class SoftpaqIdViewToComponentListConverter : IValueConverter
    {
    
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<Recommendation> recommendationsInSameSoftpaq = new List<Recommendation>();

            if (value is int)
            {
                int softpaqId = (int)value;
                AnalyzeImageSoftpaqViewDictionaryEntry entry;
                // Ids of 0 or less, non-int values and unknown ids get a new empty list. A hit
                // returns the entry's own list object, not a copy.
                if (softpaqId > 0 && ViewModels.ViewModelLocator.Locator.RecommendationsAnalyzeImage.RecommendationComponentDictionary.TryGetValue(softpaqId, out entry))
                {
                    return entry.Items;
                }
            }

            return recommendationsInSameSoftpaq;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
