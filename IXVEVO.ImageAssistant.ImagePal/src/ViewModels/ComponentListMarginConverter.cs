/*
 * Turns a DataGrid column into a margin whose left edge equals that column's desired width, so
 * content can be offset by the column's width.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public sealed class ComponentListMarginConverter : IValueConverter
    {
    
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Fallback for any value that is not a DataGridColumn: 100 on the left and no bottom
            // gap.
            Thickness t = new Thickness(100d, 0d, 0d, 0d);

            DataGridColumn column = value as DataGridColumn;
            if (column != null)
            {
                // The desired width is truncated to an int. For example, 137.6 gives a margin of
                // 137 on the left and 30 at the bottom.
                int desiredColumnWidth = (int)column.Width.DesiredValue;
                t = new Thickness(desiredColumnWidth, 0d, 0d, 30d);
            }

            return t;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
