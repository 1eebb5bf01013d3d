/*
 * Shows or collapses an element for one category and kind of change, with the same filtering as
 * SoftPaqsCategoryCountConverter. A category switch comes first, then a count of missing
 * (YellowBang or OnlyInBase) or out-of-date (OutOfDate) items regardless of RecommendationType. At
 * least one match gives Visible. A null parameter, NotSet, or a value that is not an
 * ObservableCollection of Recommendation gives Collapsed.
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
    public sealed class SoftPaqsCategoryVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Same names and values as SoftPaqsCategoryCountConverter, so one parameter string selects
        /// the same items in both converters.
        /// </summary>
        private enum Parameter
        {
            NotSet = 0,
            MissingDrivers = 1,
            OutOfDateDrivers = 2,
            MissingSoftware = 3,
            OutOfDateSoftware = 4,
            OutOfDateFirmware = 5,
            MissingFirmware = 6,
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Parameter param = Parameter.NotSet;
            int count = 0;

            if (parameter != null)
            {
                // Throws for an unknown name or a non-string parameter rather than collapsing.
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
                            // Unlike IconVisibilityConverter, critical and recommended items both
                            // count, so a single OnlyInBase/AddCritical driver makes
                            // MissingDrivers Visible here.
                            count = categoryRecs.Count(r => r.ImageId == CompareResultType.YellowBang || r.ImageId == CompareResultType.OnlyInBase);
                        }
                        break;
                    case Parameter.OutOfDateDrivers:
                    case Parameter.OutOfDateSoftware:
                    case Parameter.OutOfDateFirmware:
                        {
                            count = categoryRecs.Count(r => r.ImageId == CompareResultType.OutOfDate);
                        }
                        break;
                }
            }

            // Any positive count gives Visible, so this agrees with the count converter whenever
            // it returns a non-zero number.
            return count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
