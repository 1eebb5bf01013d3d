/*
 * Holds the ProductCatalog element of a catalog update. It records where to fetch a catalog and a
 * tool, an MD5 string for the catalog, the list of softpaqs to delete, and four version attributes
 * kept as text. It carries no JSON attributes, unlike the model-catalog class with the same name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductCatalogUpdate
{
    [Serializable]
    [XmlRoot(ElementName = "ProductCatalog")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductCatalog
    {
        [XmlElement(ElementName = "CatalogUrl")]
        public string CatalogUrl { get; set; }

        /// <summary>
        /// CatalogMd5 is stored exactly as read; nothing here computes a hash or compares one
        /// against it.
        /// </summary>
        [XmlElement(ElementName = "CatalogMd5")]
        public string CatalogMd5 { get; set; }

        [XmlElement(ElementName = "ToolUrl")]
        public string ToolUrl { get; set; }

        /// <summary>
        /// Items sit inside a DelSPList wrapper, one DelSoftpaq element each. The XML names differ
        /// from the property name, so changing either attribute stops existing files from binding
        /// to this list.
        /// </summary>
        [XmlArray(ElementName = "DelSPList")]
        [XmlArrayItem(ElementName = "DelSoftpaq")]
        public List<DelSoftpaq> ObsoleteSoftpaqs { get; set; }

        [XmlAttribute(AttributeName = "CatalogVersion")]
        public string CatalogVersion { get; set; }

        [XmlAttribute(AttributeName = "SchemaVersion")]
        public string SchemaVersion { get; set; }

        [XmlAttribute(AttributeName = "ToolVersion")]
        public string ToolVersion { get; set; }

        [XmlAttribute(AttributeName = "DateReleased")]
        public string DateReleased { get; set; }

        /// <summary>
        /// Shows only the four attributes; the URLs, MD5 and delete list are left out.
        /// </summary>
        public override string ToString()
        {
            return
                $"CatalogVersion: {this.CatalogVersion}, SchemaVersion: {this.SchemaVersion}, ToolVersion: {this.ToolVersion}, DateReleased: {this.DateReleased}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "ProductCatalog - " + this.ToString();
            }
        }
    }
}
