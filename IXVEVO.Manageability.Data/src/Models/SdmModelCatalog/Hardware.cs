/*
 * Holds one pairing of a hardware id and a SoftPaq id, read from an HW element and written to JSON
 * as hardwareId and softPaqId. Equality is by value over both strings, ignoring case.
 * Equals(object) and both operators route into the typed Equals, and GetHashCode uses the same
 * comparer.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    [Serializable]
    [XmlRoot(ElementName = "HW")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Hardware : IEquatable<Hardware>
    {
        [XmlElement(ElementName = "HWID")]
        [JsonProperty("hardwareId")]
        public string HardwareId { get; set; }

        [XmlElement(ElementName = "SP")]
        [JsonProperty("softPaqId")]
        public string SoftPaqId { get; set; }

        /// <summary>
        /// Both fields must match under ordinal, case-insensitive comparison, so "AB1" equals "ab1"
        /// but culture rules are not applied.
        /// </summary>
        public bool Equals(Hardware other)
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
                this.HardwareId.Equals(other.HardwareId, StringComparison.OrdinalIgnoreCase) &&
                this.SoftPaqId.Equals(other.SoftPaqId, StringComparison.OrdinalIgnoreCase);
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

            // The runtime types must be identical, so an instance of a derived class never equals
            // a plain Hardware that has the same fields.
            return (obj.GetType() == this.GetType()) && this.Equals((Hardware)obj);
        }

        public override int GetHashCode() 
        {
            var hashCode = default(HashCode);

            // Hashing with OrdinalIgnoreCase keeps the hash in step with Equals: "AB1" and "ab1"
            // hash alike, which hash sets and dictionaries rely on.
            hashCode.Add(this.HardwareId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.SoftPaqId, StringComparer.OrdinalIgnoreCase);

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// The static object.Equals returns true when both sides are null and false when only one
        /// is. Otherwise it calls the overridden Equals(object).
        /// </summary>
        public static bool operator ==(Hardware left, Hardware right) => Equals(left, right);
        public static bool operator !=(Hardware left, Hardware right) => !Equals(left, right);

        public override string ToString()
        {
            return $"HardwareId: {this.HardwareId}, SoftpaqId: {this.SoftPaqId}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "Hardware - " + this.ToString();
            }
        }
    }
}
