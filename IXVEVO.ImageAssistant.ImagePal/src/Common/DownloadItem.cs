using System.IO;
using System.Text;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// A file downloaded into memory.
    /// </summary>
    public class DownloadItem : MemoryStream
    {
        public DownloadItem(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Appends the content, read as text (UTF-8 unless it starts with another byte order
        /// mark), to text.
        /// </summary>
        public void ToString(StringBuilder text)
        {
            text.Append(ToString());
        }

        /// <summary>
        /// The content as text.
        /// </summary>
        public override string ToString()
        {
            using (var reader = new StreamReader(new MemoryStream(GetBuffer(), 0, (int)Length, false), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
