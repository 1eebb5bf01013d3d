/*
 * Maps a product catalog document to and from XML and JSON. The root element carries four version
 * and date attributes, kept as raw strings, and nests one ProductModel element. On the JSON side,
 * names are set by JsonProperty.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductModel
{
    [XmlRoot(ElementName = "ProductCatalog")]
    [Serializable]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class ProductCatalog
    {
        [XmlElement(ElementName = "ProductModel")]
        [JsonProperty("productModel")]
        public SdmProductModel ProductModel { get; set; }
        [XmlAttribute(AttributeName = "CatalogVersion")]
        [JsonProperty("catalogVersion")]
        public string CatalogVersion { get; set; }
        [XmlAttribute(AttributeName = "SchemaVersion")]
        [JsonProperty("schemaVersion")]
        public string SchemaVersion { get; set; }
        [XmlAttribute(AttributeName = "ToolVersion")]
        [JsonProperty("toolVersion")]
        public string ToolVersion { get; set; }
        [XmlAttribute(AttributeName = "DateReleased")]
        [JsonProperty("dateReleased")]
        public string DateReleased { get; set; }

        /// <summary>
        /// Summarises only the four attribute strings, each as "Name: value", joined by a comma and
        /// two spaces, so the nested ProductModel never appears. A null value prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(CatalogVersion)}: {CatalogVersion},  " +
                   $"{nameof(SchemaVersion)}: {SchemaVersion},  " +
                   $"{nameof(ToolVersion)}: {ToolVersion},  " +
                   $"{nameof(DateReleased)}: {DateReleased}";
        }

        /// <summary>
        /// The debugger shows this text without quotes in place of the object, prefixed with the
        /// type name.
        /// </summary>
        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(ProductCatalog)} - {ToString()}";
            }
        }
    }
}
