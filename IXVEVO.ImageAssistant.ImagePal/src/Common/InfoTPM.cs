using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The Trusted Platform Module of a configuration (/ImagePal/TPM).
    /// </summary>
    [XmlRoot("TPM")]
    public class InfoTPM
    {
        private const string XPATH = "/ImagePal/TPM";

        public TPMStatus Status { get; set; }

        public class TPMStatus
        {
            public string IsActivated { get; set; }
            public string IsEnabled { get; set; }
            public string IsOwned { get; set; }
            public string SpecVersion { get; set; }
            public string ManufacturerVersion { get; set; }
            public string ManufacturerId { get; set; }
        }

        /// <summary>
        /// Reads the section, or gives null when the configuration has none.
        /// </summary>
        public static InfoTPM Serialize(StreamReader xml)
        {
            XmlNode node = XmlHelper.SelectNode(xml, XPATH);
            return node == null ? null : (InfoTPM)new XmlSerializer(typeof(InfoTPM)).Deserialize(new XmlNodeReader(node));
        }
    }
}
