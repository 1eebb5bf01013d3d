/*
 * Holds the recommendations that share one softpaq plus a visibility flag that starts Collapsed in
 * both constructors. The second constructor stores the caller's list reference, so later changes
 * to that list show up here.
 */
using System.Collections.Generic;
using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class AnalyzeImageSoftpaqViewDictionaryEntry
    {
        public Visibility Visibility { get; set; }
        public List<Recommendation> Items { get; set; }

        public AnalyzeImageSoftpaqViewDictionaryEntry()
        {
            Visibility = Visibility.Collapsed;
            Items = new List<Recommendation>();
        }

        public AnalyzeImageSoftpaqViewDictionaryEntry(List<Recommendation> recommendationsInSameSoftpaq)
        {
            Visibility = Visibility.Collapsed;
            Items = recommendationsInSameSoftpaq;
        }
    }
}
