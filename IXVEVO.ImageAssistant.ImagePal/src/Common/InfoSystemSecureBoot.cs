using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The Secure Boot state of a configuration (/ImagePal/SystemInfo/SecureBoot).
    /// </summary>
    [XmlRoot("SecureBoot")]
    public class InfoSystemSecureBoot
    {
        private const string XPATH = "/ImagePal/SystemInfo/SecureBoot";

        public string SetupMode { get; set; }

        [XmlElement("SecureBoot")]
        public string SecureBootEnabled { get; set; }

        /// <summary>
        /// Reads the section, or gives null when the configuration has none.
        /// </summary>
        public static InfoSystemSecureBoot Serialize(StreamReader xml)
        {
            XmlNode node = XmlHelper.SelectNode(xml, XPATH);
            return node == null ? null : (InfoSystemSecureBoot)new XmlSerializer(typeof(InfoSystemSecureBoot)).Deserialize(new XmlNodeReader(node));
        }
    }
}
