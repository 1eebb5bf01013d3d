/*
 * Describes one package entry: a numeric id, several descriptive strings, and four lists of child
 * records (Appx, Inf, InfPath, DPItem). Each list's records appear as repeated elements directly
 * under the Softpaq element, with no wrapping element. Identity rests on SoftpaqId alone. Equals,
 * GetHashCode and the == and != operators all treat two entries with the same id as the same,
 * whatever their names, versions or child lists hold.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("Softpaq")]
    [Serializable]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class SoftpaqInfo : IEquatable<SoftpaqInfo>
    {
        /// <summary>
        /// Read from the "Id" element but written to JSON as "softpaqId". An entry lacking it keeps
        /// the int default of 0.
        /// </summary>
        [XmlElement("Id")]
        [JsonProperty("softpaqId")]
        public int SoftpaqId { get; set; }
        [XmlElement("Appx")]
        [JsonProperty("appx")]
        public virtual List<SoftpaqInfoAppx> Appxes { get; set; }
        [XmlElement("Name")]
        [JsonProperty("name")]
        public string Name { get; set; }
        [XmlElement("Version")]
        [JsonProperty("version")]
        public string Version { get; set; }
        [XmlElement("Company")]
        [JsonProperty("company")]
        public string Company { get; set; }
        [XmlElement("Inf")]
        [JsonProperty("inf")]
        public virtual List<SoftpaqInfoInf> Infs { get; set; }
        [XmlElement("InfPath")]
        [JsonProperty("infPath")]
        public virtual List<SoftpaqInfoInfPath> InfPaths { get; set; }
        [XmlElement("DPItem")]
        [JsonProperty("dpItem")]
        public virtual List<SoftpaqInfoDpItem> DpItems { get; set; }
        [XmlElement("UpgradeCode")]
        [JsonProperty("upgradeCode")]
        public string UpgradeCode { get; set; }
        [XmlElement("Comments")]
        [JsonProperty("comments")]
        public string Comments { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfo)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            return $"{nameof(SoftpaqId)}: {SoftpaqId}, {nameof(Name)}: {Name}, {nameof(Version)}: {Version}, {nameof(Company)}: {Company}, {nameof(UpgradeCode)}: {UpgradeCode}";
        }

        #region Equality Members
        /// <summary>
        /// Only the id is compared, so two entries with id 5 but different versions are equal. They
        /// also collapse to one element in a HashSet or as a dictionary key.
        /// </summary>
        public bool Equals(SoftpaqInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return SoftpaqId == other.SoftpaqId;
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

            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance, even with the same id.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SoftpaqInfo) obj);
        }

        /// <summary>
        /// Hashes SoftpaqId alone to stay consistent with Equals. HashCode is seeded per process,
        /// so this value must not be stored or compared across runs.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(SoftpaqId);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Static object.Equals returns true for two nulls and false when only one side is null.
        /// Otherwise it calls the virtual Equals(object) above.
        /// </summary>
        public static bool operator ==(SoftpaqInfo left, SoftpaqInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfo left, SoftpaqInfo right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
