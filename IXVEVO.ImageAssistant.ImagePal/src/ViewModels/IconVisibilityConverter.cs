/*
 * Decides whether a status icon shows for one category and kind of change in a recommendations
 * list. The parameter names both. The first switch filters the collection to Drivers, Software or
 * Firmware. The second switch counts items whose comparison result and recommendation type match
 * that kind. Any match gives Visible. Anything else gives Collapsed, including a null parameter or
 * a value that is not an ObservableCollection of Recommendation.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public sealed class IconVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Names are matched from the parameter string. The numeric values differ from the
        /// same-named enums in the two SoftPaqsCategory converters. A numeric parameter such as "3"
        /// means MissingDriversCritical here but MissingSoftware there.
        /// </summary>
        private enum Parameter
        {
            NotSet = 0,
            MissingDrivers = 1,
            OutOfDateDrivers = 2,
            MissingDriversCritical = 3,
            OutOfDateDriversCritical = 4,
            MissingSoftware = 5,
            OutOfDateSoftware = 6,
            MissingSoftwareCritical = 7,
            OutOfDateSoftwareCritical = 8,
            OutOfDateFirmware = 9,
            MissingFirmware = 10,
            OutOfDateFirmwareCritical = 11,
            MissingFirmwareCritical = 12,
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter param = Parameter.NotSet;
            int count = 0;

            if (parameter != null)
            {
                // Enum.Parse is case-sensitive as called and throws for a name outside the enum.
                // The cast throws if the parameter is not a string.
                param = (Parameter)Enum.Parse(typeof(Parameter), (string)parameter);
            }

            ObservableCollection<Recommendation> recommendations = value as ObservableCollection<Recommendation>;
            if (recommendations != null)
            {
                // With NotSet this empty list stays in place, so the second switch matches nothing
                // and count remains 0.
                IEnumerable<Recommendation> categoryRecs = new List<Recommendation>();

                switch (param)
                {
                    case Parameter.MissingDrivers:
                    case Parameter.OutOfDateDrivers:
                    //critical
                    case Parameter.MissingDriversCritical:
                    case Parameter.OutOfDateDriversCritical:
                        {
                            categoryRecs = recommendations.Where(r => r.CategoryInt == RecommendationCategory.Drivers);
                        }
                        break;

                    case Parameter.MissingSoftware:
                    case Parameter.OutOfDateSoftware:
                    //critical
                    case Parameter.MissingSoftwareCritical:
                    case Parameter.OutOfDateSoftwareCritical:
                        {
                            categoryRecs = recommendations.Where(r => r.CategoryInt == RecommendationCategory.Software);
                        }
                        break;

                    case Parameter.OutOfDateFirmware:
                    case Parameter.MissingFirmware:
                    //critical
                    case Parameter.OutOfDateFirmwareCritical:
                    case Parameter.MissingFirmwareCritical:
                        {
                            categoryRecs = recommendations.Where(r => r.CategoryInt == RecommendationCategory.Firmware);
                        }
                        break;
                }

                // The Where query is deferred, so the collection is enumerated only when Count
                // runs in the chosen case.
                switch (param)
                {
                    case Parameter.MissingDrivers:
                    case Parameter.MissingSoftware:
                    case Parameter.MissingFirmware:
                        {
                            // Missing means YellowBang or OnlyInBase combined with AddRecommended.
                            // A Drivers item that is OnlyInBase but AddCritical is counted only by
                            // MissingDriversCritical.
                            count = categoryRecs.Count(r => (r.ImageId == CompareResultType.YellowBang || r.ImageId == CompareResultType.YellowBang || r.ImageId == CompareResultType.OnlyInBase)
                                                       && r.RecommendationType == RecommendationType.AddRecommended);
                        }
                        break;

                    case Parameter.MissingDriversCritical:
                    case Parameter.MissingSoftwareCritical:
                    case Parameter.MissingFirmwareCritical:
                        {
                            count = categoryRecs.Count(r => (r.ImageId == CompareResultType.YellowBang || r.ImageId == CompareResultType.YellowBang || r.ImageId == CompareResultType.OnlyInBase)
                                                         && r.RecommendationType == RecommendationType.AddCritical);
                        }
                        break;

                    case Parameter.OutOfDateDrivers:
                    case Parameter.OutOfDateSoftware:
                    case Parameter.OutOfDateFirmware:
                        {
                            //Show image displays only updates available that are recommended.  Critical are updated by default.
                            count = categoryRecs.Count(r => r.ImageId == CompareResultType.OutOfDate && r.RecommendationType == RecommendationType.UpdateRecommended);
                        }
                        break;

                    case Parameter.OutOfDateDriversCritical:
                    case Parameter.OutOfDateSoftwareCritical:
                    case Parameter.OutOfDateFirmwareCritical:
                        {
                            // Critical updates need both OutOfDate and UpdateCritical, the
                            // counterpart of the recommended update count above.
                            count = categoryRecs.Count(r => r.ImageId == CompareResultType.OutOfDate && r.RecommendationType == RecommendationType.UpdateCritical);
                        }
                        break;
                }

            }
            // Only whether anything matched matters: a count of 1 and a count of 40 both give
            // Visible.
            return count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
