using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// A table cell of a downloaded page that holds a link: &lt;td&gt;&lt;a href="..."&gt;text&lt;/a&gt;&lt;/td&gt;.
    /// </summary>
    public class ATagTableData
    {
        public class ATag
        {
            [XmlAttribute("href")]
            public string href;

            [XmlText]
            public string text;
        }

        [XmlElement("a")]
        public ATag anchorTag;
    }
}
