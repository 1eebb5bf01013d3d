/*
 * Describes one product model from a product model file. It holds names, a system id string, the
 * supported OS ids as one string, a list of OS entries and an integer Id attribute. Equality and
 * hashing use only Id, so two objects with the same Id are equal even when every other field
 * differs. A HashSet of them keeps only the first object added for each Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductModel
{
    [Serializable]
    [XmlRoot(ElementName = "ProductModel")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SdmProductModel : IEquatable<SdmProductModel>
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

        [XmlElement(ElementName = "SupportedOSID")]
        [JsonProperty("supportedOsId")]
        public string SupportedOSID { get; set; }

        /// <summary>
        /// Items are repeated OS elements directly under the model element, with no wrapper
        /// element.
        /// </summary>
        [XmlElement(ElementName = "OS")]
        [JsonProperty("os")]
        public List<OperatingSystem> OperatingSystems { get; set; }

        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        #region IEquatable<SdmProductModel>

        public bool Equals(SdmProductModel other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Names, SystemId, SupportedOSID and the OS list play no part here. For example, Id 5
            // with Name "A" equals Id 5 with Name "B".
            return this.Id == other.Id;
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

            // Exact runtime type match is required, so a derived-class instance never equals a
            // plain SdmProductModel.
            return (obj.GetType() == this.GetType()) && this.Equals((SdmProductModel)obj);
        }

        /// <summary>
        /// Returning Id itself is consistent with Equals: equal Ids give equal hashes, so Id 42
        /// hashes to 42.
        /// </summary>
        public override int GetHashCode() => this.Id;

        public static bool operator ==(SdmProductModel left, SdmProductModel right) => Equals(left, right);
        public static bool operator !=(SdmProductModel left, SdmProductModel right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, System Id: {this.SystemId}, Name: {this.Name}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "SdmProductModel - " + this.ToString();
            }
        }
    }
}
