/*
 * Maps an int platform family code to a Geometry resource looked up on the main window, for
 * drawing a family icon. Non-int values, codes outside 1 to 5 and missing resources all give null,
 * since TryFindResource returns null instead of throwing. The converter is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class SupportedPlatformToPathConverter : IValueConverter
    {
        #region IValueConverter

        /// <summary>
        /// Converted the value of SupportedPlatform.Family to a Path for use on Home page
        /// </summary>
        public object Convert(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            Geometry geometry = null;

            // Only a boxed int matches; a long, a string or a boxed enum value returns null.
            if (value is int)
            {
                switch ((Family) ((int)value))
                {
                    case Family.BusinessNotebooks:
                        // A resource that exists but is not a Geometry makes this cast throw
                        // InvalidCastException.
                        geometry = (Geometry)Application.Current.MainWindow.TryFindResource("BusinessNotebooksIcon");
                        break;
                    case Family.BusinessPcs:
                        geometry = (Geometry)Application.Current.MainWindow.TryFindResource("BusinessPcsIcon");
                        break;
                    case Family.Workstations:
                        geometry = (Geometry)Application.Current.MainWindow.TryFindResource("WorkstationsIcon");
                        break;
                    case Family.RetailPc:
                        geometry = (Geometry)Application.Current.MainWindow.TryFindResource("RetailSolutionsIcon");
                        break;
                    case Family.VrPc:
                        geometry = (Geometry)Application.Current.MainWindow.TryFindResource("VrIcon");
                        break;
                }
            }

            return geometry;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Enums

        /// <summary>
        /// Platform Family
        /// </summary>
        private enum Family
        {
            BusinessNotebooks = 2,
            BusinessPcs = 3,
            Workstations = 4,
            /// <summary>
            /// RetailPc is 1 though listed fourth; the cast in Convert matches by value, so
            /// declaration order does not matter.
            /// </summary>
            RetailPc = 1,
            VrPc = 5,
        }

        #endregion

    }
}
