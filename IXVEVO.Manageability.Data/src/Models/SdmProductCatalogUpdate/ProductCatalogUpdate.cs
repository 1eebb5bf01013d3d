/*
 * Top-level object for a catalog update file. It binds to a NewDataSet root holding an embedded
 * XSD schema element and the update's ProductCatalog. The root name is the same as in
 * ModelCatalogRoot and ProductModelRoot, so the serializer type chosen, not the root element,
 * decides which shape is read.
 */
using IXVEVO.Manageability.Data.Models.SchemaModels;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductCatalogUpdate
{
    [Serializable]
    [XmlRoot(ElementName = "NewDataSet")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductCatalogUpdate
    {
        [XmlElement(ElementName = "schema", Namespace = "http://www.w3.org/2001/XMLSchema")]
        public Schema Schema { get; set; }

        [XmlElement(ElementName = "ProductCatalog")]
        public ProductCatalog ProductCatalog { get; set; }

        /// <summary>
        /// XmlSerializer skips Filename, so it stays null until assigned.
        /// </summary>
        [XmlIgnore]
        public string Filename { get; set; }

        public override string ToString()
        {
            return $"Filename: {this.Filename}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "ProductCatalogUpdate - " + this.ToString();
            }
        }
    }
}
