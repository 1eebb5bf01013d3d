/*
 * Describes one operating system entry in the model catalog: a display name, two alternate names,
 * a base OS string and a string Id taken from an XML attribute. Equality is by value over all five
 * strings, compared ordinally and ignoring case. The hash combines the same five with the matching
 * comparer, so OS objects deduplicate correctly as set members or dictionary keys.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    [Serializable]
    [XmlRoot(ElementName = "OperatingSystem")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class OS : IEquatable<OS>
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "MSName")]
        [JsonProperty("msName")]
        public string MSName { get; set; }

        [XmlElement(ElementName = "SSMName")]
        [JsonProperty("ssmName")]
        public string SSMName { get; set; }

        [XmlElement(ElementName = "OSBase")]
        [JsonProperty("osBase")]
        public string OSBase { get; set; }

        /// <summary>
        /// Id is kept as text rather than a number, so "07" and "7" are different ids under Equals.
        /// </summary>
        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        #region IEquatable<OS>

        /// <summary>
        /// All five fields must match. ToString shows only Id and Name, so two objects can print
        /// identically yet be unequal because MSName, SSMName or OSBase differ.
        /// </summary>
        public bool Equals(OS other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                this.MSName.Equals(other.MSName, StringComparison.OrdinalIgnoreCase) &&
                this.SSMName.Equals(other.SSMName, StringComparison.OrdinalIgnoreCase) &&
                this.OSBase.Equals(other.OSBase, StringComparison.OrdinalIgnoreCase) &&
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

            // Exact runtime type match is required, so a derived-class instance is never equal to
            // a plain OS.
            return (obj.GetType() == this.GetType()) && this.Equals((OS)obj);
        }

        public override int GetHashCode() 
        {
            var hashCode = default(HashCode);

            // Every field is hashed with OrdinalIgnoreCase, mirroring Equals. If a field is added
            // to or removed from one method, the other must change too, or equal objects could
            // hash differently.
            hashCode.Add(this.Name, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.MSName, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.SSMName, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.OSBase, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.Id, StringComparer.OrdinalIgnoreCase);

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// object.Equals treats two nulls as equal and one null as unequal, then defers to
        /// Equals(object).
        /// </summary>
        public static bool operator ==(OS left, OS right) => Equals(left, right);
        public static bool operator !=(OS left, OS right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, Name: {this.Name}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "OS - " + this.ToString();
            }
        }
    }
}
