/*
 * Top-level object for a product model file with root element NewDataSet. It carries the embedded
 * XSD schema element and a ProductCatalog, which JSON names productCatalog.
 */
using System;
using System.Diagnostics;
using IXVEVO.Manageability.Data.Models.SchemaModels;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductModel
{
    [Serializable]
    [XmlRoot(ElementName = "NewDataSet")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductModelRoot
    {
        [XmlElement(ElementName = "schema", Namespace = "http://www.w3.org/2001/XMLSchema")]
        public Schema Schema { get; set; }

        /// <summary>
        /// Filename is excluded from both XML and JSON, so it exists only in memory. A round trip
        /// through either format loses it, and it is null after deserialization until set.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string Filename { get; set; }

        [XmlElement(ElementName = "ProductCatalog")]
        [JsonProperty("productCatalog")]
        public ProductCatalog ProductCatalog { get; set; }

        public override string ToString()
        {
            return $"Filename: {this.Filename}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "ProductModelRoot - " + this.ToString();
            }
        }
    }
}
