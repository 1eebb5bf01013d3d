/*
 * Writes UTF-8 CSV report files and prepares field values for them. The constructor creates or
 * truncates the file, and WriteAllText writes a whole text in one call and then closes the file.
 * Sanitize trims a value and quotes it when it contains commas or quotes, doubling any quotes. It
 * also wraps numeric values as a formula so spreadsheets keep them as text. SizeInKb turns a
 * byte-count string into kilobytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class ReportCSV : StreamWriter
    {
        public ReportCSV( string filePath ) : base(new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite), Encoding.UTF8)
        {
        }

        public static void WriteAllText( string filePath, string text)
        {
            using (ReportCSV csv = new ReportCSV(filePath))
            {
                csv.Write(text);
            }
        }

        public static string Sanitize(string str)
        {
            bool needQuotes = false;
            bool numField = false;

            str = str.Trim();
            // A number containing a comma, such as 1,234, is quoted here and so skips the numeric
            // formula wrapping below.
            if (str.Contains( ',' ))
            {
                needQuotes = true;
            }
            if (str.Contains( '"' ))
            {
                str = str.Replace("\"", "\"\"");
                needQuotes = true;
            }
            if (needQuotes == false)
            {
                int iValue;
                double dValue;

                if (int.TryParse(str, out iValue) || double.TryParse(str, out dValue))
                {
                    needQuotes = true;
                    numField = true;    // To prevent Excel from reformatting large numbers
                }
            }

            if (needQuotes)
                str = "\"" + str + "\"";

            // Trace: 12345 becomes "12345" and then ="12345"; a value a"b becomes "a""b" with no
            // equals sign.
            if (numField)
                str = "=" + str;

            return str;
        }

        /// <summary>
        /// Trace: 1536 gives 1536 + 512 = 2048, shifted right by 10 to 2; 1000 gives 2000 &gt;&gt;
        /// 10 = 1. Text that is not an integer leaves size at 0 and returns "0".
        /// </summary>
        public static string SizeInKb(string strSize)
        {
            int size;
            if (int.TryParse(strSize, out size))
                size = ((size + (size%1024)) >> 10);

            return size.ToString();
        }
    }
}
