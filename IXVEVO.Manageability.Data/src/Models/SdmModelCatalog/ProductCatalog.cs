/*
 * Holds the content of a model catalog's ProductCatalog element. It has five lists (product lines,
 * operating systems, languages, softpaqs and hardware entries) and four version and release
 * attributes kept as text. The lists use XmlElement rather than XmlArray, so their items appear as
 * repeated siblings directly under ProductCatalog with no wrapper element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    [Serializable]
    [XmlRoot(ElementName = "ProductCatalog")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductCatalog
    {
        [XmlElement(ElementName = "ProductLine")]
        [JsonProperty("productLine")]
        public List<ProductLine> ProductLines { get; set; }

        [XmlElement(ElementName = "OperatingSystem")]
        [JsonProperty("operatingSystem")]
        public List<OS> OperatingSystems { get; set; }

        [XmlElement(ElementName = "Language")]
        [JsonProperty("language")]
        public List<Language> Languages { get; set; }

        [XmlElement(ElementName = "Softpaq")]
        [JsonProperty("softpaq")]
        public List<Softpaq> Softpaqs { get; set; }

        /// <summary>
        /// The XML name HW and the JSON name hardware differ, so the same list is found under a
        /// different key in each format.
        /// </summary>
        [XmlElement(ElementName = "HW")]
        [JsonProperty("hardware")]
        public List<Hardware> Hardware { get; set; }
        
        [XmlAttribute(AttributeName = "CatalogVersion")]
        [JsonProperty("catalogVersion")]
        public string CatalogVersion { get; set; }

        [XmlAttribute(AttributeName = "SchemaVersion")]
        [JsonProperty("schemaVersion")]
        public string SchemaVersion { get; set; }

        [XmlAttribute(AttributeName = "ToolVersion")]
        [JsonProperty("toolVersion")]
        public string ToolVersion { get; set; }

        /// <summary>
        /// DateReleased stays as unparsed text; no date format is enforced or checked here.
        /// </summary>
        [XmlAttribute(AttributeName = "DateReleased")]
        [JsonProperty("dateReleased")]
        public string DateReleased { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return "ProductCatalog - " + this.ToString();
            }
        }

        /// <summary>
        /// Shows only the four attributes; list contents and sizes are not included.
        /// </summary>
        public override string ToString()
        {
            return
                $"CatalogVersion: {this.CatalogVersion}, SchemaVersion: {this.SchemaVersion}, ToolVersion: {this.ToolVersion}, DateReleased: {this.DateReleased}";
        }
    }
}
