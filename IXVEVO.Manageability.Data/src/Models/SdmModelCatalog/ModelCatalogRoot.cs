/*
 * Top-level object for a model catalog XML file whose root element is NewDataSet. It holds an
 * embedded XSD schema element and the ProductCatalog with the catalog content.
 */
using IXVEVO.Manageability.Data.Models.SchemaModels;
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    [Serializable]
    [XmlRoot(ElementName = "NewDataSet")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ModelCatalogRoot
    {
        /// <summary>
        /// The schema element binds only in the XML Schema namespace; a schema element in any other
        /// namespace is not read into this property.
        /// </summary>
        [XmlElement(ElementName = "schema", Namespace = "http://www.w3.org/2001/XMLSchema")]
        public Schema Schema { get; set; }

        /// <summary>
        /// XmlSerializer never fills Filename, so after deserialization it stays null until it is
        /// assigned. ToString shows only this value.
        /// </summary>
        [XmlIgnore]
        public string Filename { get; set; }

        [XmlElement(ElementName = "ProductCatalog")]
        [JsonProperty("productCatalog")]
        public ProductCatalog ProductCatalog { get; set; }
        
        private string DebuggerDisplay
        {
            get
            {
                return "ModelCatalogRoot - " + this.ToString();
            }
        }

        public override string ToString()
        {
            return $"Filename: {this.Filename}";
        }
    }
}
