/*
 * WPF value converters that turn status codes, release types and a download flag into image paths
 * or Style resources. StatusToImageConverterBase maps StatusIconEnum values held as ints to
 * relative asset paths and returns an empty string for any other value. StatusToImageConverter and
 * StatusToImageConverterSmall run the base mapping first and then swap only the OLD and
 * Not_Applicable icons for sized variants. The style converters look up named resources on the
 * running Application and return null if the lookup throws. ConvertBack works only in
 * StatusToImageConverterBase and its subclasses; the other converters throw
 * NotImplementedException.
 */
using System;
using System.Windows.Data;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// StatusToImageConverterBase
    /// </summary>
    public class StatusToImageConverterBase : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = string.Empty;
            // value must be a boxed int; null throws NullReferenceException and other types throw
            // InvalidCastException.
            switch ((Int32)value)
            {
                case ((int)StatusIconEnum.TARGET):
                    imagePath = "Assets\\InTarget.png";
                    break;

                case ((int)StatusIconEnum.BASELINE):
                // An updated reference shows the same icon as the baseline.
                case ((int)StatusIconEnum.UPDATED_REFERENCE):
                    imagePath = "Assets\\InBase.png";
                    break;

                case ((int)StatusIconEnum.SAME):
                    imagePath = "Assets\\BothSame.png";
                    break;

                case ((int)StatusIconEnum.DIFF):
                    imagePath = "Assets\\BothDiff.png";
                    break;

                case ((int)StatusIconEnum.OLD):
                    imagePath = "Assets\\Old.png";
                    break;

                case ((int)StatusIconEnum.WARNING):
                    imagePath = "Assets\\Warning.png";
                    break;

                case ((int)StatusIconEnum.ACTION_REQUIRE):
                    imagePath = "Assets\\ActionRequired.png";
                    break;
                case ((int)StatusIconEnum.ERROR):
                    imagePath = "Assets\\GrayBang.png";
                    break;
                case ((int)StatusIconEnum.Not_Applicable):
                    imagePath = "Assets\\YellowBang.png";
                    break;
               
            }
            // Values matching no case give an empty path.
            return imagePath;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unknown paths, the sized variants, and the icons for OLD, WARNING, ACTION_REQUIRE,
            // ERROR and Not_Applicable all map back to DIFF; InBase.png returns BASELINE, never
            // UPDATED_REFERENCE.
            int convertBackObj = (int)StatusIconEnum.DIFF;
            // A non-string value throws InvalidCastException; null passes the cast and falls
            // through to DIFF.
            var imagePath = (string)value;

            if (imagePath == "Assets\\InTarget.png")
            {
                 convertBackObj = (int)StatusIconEnum.TARGET;
            }
            if (imagePath == "Assets\\InBase.png")
            {
                convertBackObj = (int)StatusIconEnum.BASELINE;
            }
            if (imagePath == "Assets\\BothSame.png")
            {
                convertBackObj = (int)StatusIconEnum.SAME;
            }
            if (imagePath == "Assets\\BothDiff.png")
            {
                convertBackObj = (int)StatusIconEnum.DIFF;
            }

            return convertBackObj;
        }
    }

    /// <summary>
    /// StatusToImageConverter
    /// </summary>
    public class StatusToImageConverter : StatusToImageConverterBase
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Running the base first keeps every other status on its base icon.
            var imagePath = (string)base.Convert(value, targetType, parameter, culture);
            switch ((Int32)value)
            {
                case ((int)StatusIconEnum.OLD):
                    imagePath = "Assets\\OldMedium.png";
                    break;
                case ((int)StatusIconEnum.Not_Applicable):
                    imagePath = "Assets\\YellowBangMedium.png";
                    break;
            }

            return imagePath;
        }
    }
    //return icon according to status:
    public class StatusToImageConverterSmall : StatusToImageConverterBase
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same pattern as StatusToImageConverter, but using the small icon files.
            var imagePath = (string)base.Convert(value, targetType, parameter, culture);
            switch ((Int32)value)
            {
                case ((int)StatusIconEnum.OLD):
                    imagePath = "Assets\\OldSmall.png";
                    break;
                case ((int)StatusIconEnum.Not_Applicable):
                    imagePath = "Assets\\YellowBangSmall.png";
                    break;
            }

            return imagePath;
        }
    }

    public class SecurityStatusToImageStyleConverter : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Style imageStyle;
            // This cast sits outside the try, so a null or non-int value throws instead of
            // returning null.
            var version = (Int32)value;
            try
            {   
                // Not_Applicable gets the YellowBangSmallLegends style; every other status gets
                // Legends.
                if ((Int32)value == ((int)StatusIconEnum.Not_Applicable))
                    imageStyle = System.Windows.Application.Current.FindResource("YellowBangSmallLegends") as System.Windows.Style;
                else
                   imageStyle = System.Windows.Application.Current.FindResource("Legends") as System.Windows.Style;
            }
            catch
            {
                // FindResource throws when the key is missing, and Application.Current may be
                // null; either way the binding receives null.
                imageStyle = null;
            }
            return imageStyle;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// ReleaseTypeToImageConverter
    /// </summary>
    public class ReleaseTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = string.Empty;
            // A null value makes the Equals calls throw NullReferenceException; a non-string
            // throws InvalidCastException.
            var str = (string)value;
            // Matching ignores case under the current culture, so "critical" also matches.
            if (str.Equals("Critical", StringComparison.CurrentCultureIgnoreCase))
            {
                imagePath = "Assets\\YellowBangSmall.png";
                return imagePath;
            }

            if (str.Equals("Recommended", StringComparison.CurrentCultureIgnoreCase))
            {
                imagePath = "Assets\\OldSmall.png";
                return imagePath;
            }
            if (str.Equals("Routine", StringComparison.CurrentCultureIgnoreCase))
            {
                imagePath = "Assets\\InfoSmall.png";
                return imagePath;
            }
            // Any other release type gets an empty path.
            return imagePath;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converter to define image color on update page
    /// </summary>
    public class DownloadedToImageStyleConverter : IValueConverter
    {
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           System.Windows.Style imageStyle;
            // The cast is outside the try, so a null or non-bool value throws rather than giving
            // null.
            var isDownloaded = (Boolean)value;
            try
            {   
                // Downloaded items use RecommendLegends; all others use Legends.
                if (isDownloaded) 
                    imageStyle = System.Windows.Application.Current.FindResource("RecommendLegends") as System.Windows.Style;
                else
                   imageStyle = System.Windows.Application.Current.FindResource("Legends") as System.Windows.Style;
            }
            catch
            {
                // A missing resource or no current Application gives null.
                imageStyle = null;
            }
            return imageStyle;
        }

        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
}
