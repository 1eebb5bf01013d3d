using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The .NET Framework versions of a configuration (/ImagePal/SystemInfo/DotNetFramework).
    /// </summary>
    [XmlRoot("DotNetFramework")]
    public class InfoDotNet
    {
        private const string XPATH = "/ImagePal/SystemInfo/DotNetFramework";

        [XmlElement("Framework")]
        public Framework[] Frameworks { get; set; }

        public class Framework
        {
            public string Version { get; set; }

            [XmlElement("SP")]
            public string ServicePack { get; set; }

            public string Release { get; set; }
        }

        /// <summary>
        /// Reads the section, or gives null when the configuration has none.
        /// </summary>
        public static InfoDotNet Serialize(StreamReader xml)
        {
            XmlNode node = XmlHelper.SelectNode(xml, XPATH);
            return node == null ? null : (InfoDotNet)new XmlSerializer(typeof(InfoDotNet)).Deserialize(new XmlNodeReader(node));
        }
    }
}
