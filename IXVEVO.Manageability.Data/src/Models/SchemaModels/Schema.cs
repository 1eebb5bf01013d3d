using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SchemaModels
{
    /// <summary>
    /// The inline xs:schema of a NewDataSet document. Nothing reads it; its attributes and child
    /// elements are kept as they are so that a document written back still carries its schema.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "schema", Namespace = "http://www.w3.org/2001/XMLSchema")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Schema
    {
        [XmlAnyAttribute]
        [Newtonsoft.Json.JsonIgnore]
        public XmlAttribute[] Attributes { get; set; }

        [XmlAnyElement]
        [Newtonsoft.Json.JsonIgnore]
        public XmlElement[] Elements { get; set; }

        private string DebuggerDisplay => "Schema - " + this.ToString();

        public override string ToString()
        {
            return $"Elements: {this.Elements?.Length ?? 0}";
        }
    }
}
