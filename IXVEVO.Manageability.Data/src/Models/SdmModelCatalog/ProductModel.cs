/*
 * Represents one product model in the model catalog. It holds names, system id text, a DPB flag
 * kept as text, a comma-separated list of supported OS ids and a string Id attribute. Two computed
 * properties, ignored by XML, split the comma-separated fields into arrays on every read. Equality
 * and hashing cover the six stored strings, ignoring case. The arrays add nothing to them because
 * they derive from SystemId and SupportedOsId.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    [Serializable]
    [XmlRoot(ElementName = "ProductModel")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ProductModel : IEquatable<ProductModel>
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "ShortName")]
        [JsonProperty("shortName")]
        public string ShortName { get; set; }

        [XmlElement(ElementName = "SystemID")]
        [JsonProperty("systemId")]
        public string SystemId { get; set; }

        [XmlElement(ElementName = "DPBCompliant")]
        [JsonProperty("dpbCompliant")]
        public string DPBCompliant { get; set; }

        [XmlElement(ElementName = "SupportedOSID")]
        [JsonProperty("supportedOsId")]
        public string SupportedOsId { get; set; }

        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Splits on commas only, with no trimming and no removal of empty pieces. "A,B" gives
        /// ["A","B"], "A, B" gives ["A"," B"], and "A,,B" gives three items with an empty middle
        /// one. A null SystemId yields null rather than an empty array, and each read builds a new
        /// array.
        /// </summary>
        [XmlIgnore]
        public string[] SystemIds => this.SystemId?.Split(',');

        /// <summary>
        /// Each comma-separated piece is converted by ToInt32OrDefault, so "1,2,3" yields [1,2,3].
        /// The null-conditional chain returns null when SupportedOsId is null.
        /// </summary>
        [XmlIgnore]
        public int[] SupportedOsIds => this.SupportedOsId?.Split(',')?.Select(q => q.ToInt32OrDefault())?.ToArray();

        #region IEquatable<ProductModel>
        public bool Equals(ProductModel other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The stored text is compared as is, so a SupportedOsId of "1,2" and one of "2,1" are
            // unequal even though they name the same ids.
            return
                this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                this.ShortName.Equals(other.ShortName, StringComparison.OrdinalIgnoreCase) &&
                this.SystemId.Equals(other.SystemId, StringComparison.OrdinalIgnoreCase) &&
                this.DPBCompliant.Equals(other.DPBCompliant, StringComparison.OrdinalIgnoreCase) &&
                this.SupportedOsId.Equals(other.SupportedOsId, StringComparison.OrdinalIgnoreCase) &&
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

            // Exact runtime type match is required, so derived-class instances never equal a plain
            // ProductModel.
            return (obj.GetType() == this.GetType()) && this.Equals((ProductModel)obj);
        }

        public override int GetHashCode() 
        {
            var hashCode = default(HashCode);

            // Each of the six strings is hashed with OrdinalIgnoreCase, the same comparison Equals
            // uses, so equal models share a hash code.
            hashCode.Add(this.Name, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.ShortName, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.SystemId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.DPBCompliant, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.SupportedOsId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.Id, StringComparer.OrdinalIgnoreCase);

            return hashCode.ToHashCode();
        }

        public static bool operator ==(ProductModel left, ProductModel right) => Equals(left, right);
        public static bool operator !=(ProductModel left, ProductModel right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, Name: {this.Name}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "ProductModel - " + this.ToString();
            }
        }
    }
}
