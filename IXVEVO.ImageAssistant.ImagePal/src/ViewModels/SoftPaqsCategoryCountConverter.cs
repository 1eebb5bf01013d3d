/*
 * Counts recommendations of one category and kind of change, chosen by a parameter name. The first
 * switch filters to Drivers, Software or Firmware. The second counts missing items (YellowBang or
 * OnlyInBase) or out-of-date items (OutOfDate), without testing RecommendationType. The count is
 * returned as a boxed int. A null parameter, or a value that is not an ObservableCollection of
 * Recommendation, gives 0.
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
    public sealed class SoftPaqsCategoryCountConverter : IValueConverter
    {
        /// <summary>
        /// Numeric parameter strings map differently here than in IconVisibilityConverter: "3" is
        /// MissingSoftware here but MissingDriversCritical there.
        /// </summary>
        private enum Parameter
        {
            NotSet          = 0,
            MissingDrivers  = 1,
            OutOfDateDrivers = 2,
            MissingSoftware  = 3,
            OutOfDateSoftware = 4,
            OutOfDateFirmware= 5,
            MissingFirmware = 6,
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter param = Parameter.NotSet;

            if (parameter != null)
            {
                // An unknown name, or a parameter that is not a string, throws instead of yielding
                // 0.
                param = (Parameter)Enum.Parse(typeof(Parameter), (string)parameter);
            }

            ObservableCollection<Recommendation> recommendations = value as ObservableCollection<Recommendation>;
            if (recommendations != null)
            {
                IEnumerable<Recommendation> categoryRecs = new List<Recommendation>();

                switch (param)
                {
                    case Parameter.MissingDrivers:
                    case Parameter.OutOfDateDrivers:
                        {
                            categoryRecs = recommendations.Where(r => r.CategoryInt == RecommendationCategory.Drivers);
                        }
                        break;

                    case Parameter.MissingSoftware:
                    case Parameter.OutOfDateSoftware:
                        {
                            categoryRecs = recommendations.Where(r => r.CategoryInt == RecommendationCategory.Software);
                        }
                        break;

                    case Parameter.OutOfDateFirmware:
                    case Parameter.MissingFirmware:
                        {
                            categoryRecs = recommendations.Where(r => r.CategoryInt == RecommendationCategory.Firmware);
                        }
                        break;
                }

                switch (param)
                {
                    case Parameter.MissingDrivers:
                    case Parameter.MissingSoftware:
                    case Parameter.MissingFirmware:
                        {
                            // Missing items of every recommendation type are counted. Take three
                            // Drivers items: YellowBang/AddRecommended, OnlyInBase/AddCritical and
                            // OutOfDate. They give 2 for MissingDrivers and 1 for
                            // OutOfDateDrivers.
                            return categoryRecs.Count(r => r.ImageId == CompareResultType.YellowBang || r.ImageId == CompareResultType.OnlyInBase);
                        }

                    case Parameter.OutOfDateDrivers:
                    case Parameter.OutOfDateSoftware:
                    case Parameter.OutOfDateFirmware:
                        {
                            return categoryRecs.Count(r => r.ImageId == CompareResultType.OutOfDate);
                        }
                }
            }

            // Reached for NotSet or a non-collection value; a boxed int 0 keeps the result the
            // same type as the counts.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
