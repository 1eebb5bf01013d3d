/*
 * Models a product line as a name, an Id attribute and its families, readable from XML or JSON,
 * with value equality over all three. Families are compared through ProductFamily's own Equals, so
 * the models under each family also take part in the comparison. The hash covers only the line's
 * strings and its family count.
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
    /// A product line grouping families.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "ProductLine")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductLine : IEquatable<ProductLine>
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Each family becomes its own ProductFamily element directly under the line. A null list
        /// and an empty one are not equal.
        /// </summary>
        [XmlElement(ElementName = "ProductFamily")]
        [JsonProperty("productFamily")]
        public List<ProductFamily> ProductFamily { get; set; }

        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        #region IEquatable<ProductLine>
        /// <summary>
        /// SequenceEqual uses ProductFamily's IEquatable implementation, so a single differing
        /// model in any family makes the lines unequal. Name and Id on this instance must be
        /// non-null.
        /// </summary>
        public bool Equals(ProductLine other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // As in ProductFamily, the family list is compared item by item, so two separate loads
            // with identical content are equal.
            return
                this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                (this.ProductFamily == other.ProductFamily || (this.ProductFamily != null && other.ProductFamily != null && this.ProductFamily.SequenceEqual(other.ProductFamily))) &&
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

            // An exact type check, so a subclass instance with equal values still returns false.
            return (obj.GetType() == this.GetType()) && this.Equals((ProductLine)obj);
        }

        /// <summary>
        /// Lines that are equal under Equals get equal hashes. Lines sharing the same strings and
        /// family count but holding different families also collide, for example two lines that
        /// each have three families.
        /// </summary>
        public override int GetHashCode() 
        {
            var hashCode = default(HashCode);

            hashCode.Add(this.Name, StringComparer.OrdinalIgnoreCase);
            // Hashes the list's count to stay consistent with Equals.
            hashCode.Add(this.ProductFamily?.Count);
            hashCode.Add(this.Id, StringComparer.OrdinalIgnoreCase);
            
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Null-safe: two null operands compare equal, and a single null operand compares unequal
        /// without calling Equals.
        /// </summary>
        public static bool operator ==(ProductLine left, ProductLine right) => Equals(left, right);
        public static bool operator !=(ProductLine left, ProductLine right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, Name: {this.Name}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return $"ProductLine - {this.ToString()}";
            }
        }
    }
}
