/*
 * Defines a family record that maps to a ProductFamily XML element or a JSON object and gives it
 * value equality. Name and Id match ignoring case. The model lists match when both are null, are
 * the same instance, or are equal item by item. GetHashCode mixes the case-folded strings with
 * only the list count, and ToString feeds the debugger display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    /// <summary>
    /// A family of models inside a product line.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "ProductFamily")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductFamily : IEquatable<ProductFamily>
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Serialized as repeated ProductModel elements directly under the family, with no wrapping
        /// element. A null list and an empty list compare unequal in Equals.
        /// </summary>
        [XmlElement(ElementName = "ProductModel")]
        [JsonProperty("productModel")]
        public List<ProductModel> ProductModel { get; set; }
        
        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        #region IEquatable<ProductFamily>

        /// <summary>
        /// Name and Id are read through instance calls on this side, so they must be non-null here.
        /// </summary>
        public bool Equals(ProductFamily other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The lists are compared item by item, so two families loaded separately with the same
            // models are equal.
            return
                this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                (this.ProductModel == other.ProductModel || (this.ProductModel != null && other.ProductModel != null && this.ProductModel.SequenceEqual(other.ProductModel))) &&
                this.Id.Equals(other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a derived instance never equals a base
            // ProductFamily even with identical values.
            return (obj.GetType() == this.GetType()) && this.Equals((ProductFamily)obj);
        }

        public override int GetHashCode() 
        {
            var hashCode = default(HashCode);

            // Case-folded to match the OrdinalIgnoreCase test in Equals, so "Core" and "CORE" add
            // the same value.
            hashCode.Add(this.Name, StringComparer.OrdinalIgnoreCase);
            // Adds the list's count, so the hash agrees with the item comparison in Equals.
            hashCode.Add(this.ProductModel?.Count);
            hashCode.Add(this.Id, StringComparer.OrdinalIgnoreCase);
            
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// The static object.Equals returns true for two nulls, false when only one is null, and
        /// otherwise calls the overridden Equals.
        /// </summary>
        public static bool operator ==(ProductFamily left, ProductFamily right) => Equals(left, right);
        public static bool operator !=(ProductFamily left, ProductFamily right) => !Equals(left, right);

        #endregion
        
        public override string ToString()
        {
            return $"Id: {this.Id}, Name: {this.Name}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "ProductFamily - " + this.ToString();
            }
        }
    }
}
