/*
 * Describes one installed software entry of a reference image, carried through JSON and XML, with
 * the Newtonsoft.Json and System.Text.Json attributes naming the same keys. Equals and GetHashCode
 * agree with each other: they compare Name, Version, Vendor, InstalledDate, RegKey, UpgradeCode
 * and Is64, with strings ignoring case, and they leave Solutions out. Ordering uses a narrower key
 * of Name, then Version, then Vendor. So two entries can compare as 0 while Equals still returns
 * false, for example when only their RegKey differs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using IXVEVO.Manageability.Data.ComplexDataClasses;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Software")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Software : IEquatable<Software>, IComparable<Software>, IComparable
    {
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        [JsonPropertyName("version")]
        [XmlElement(ElementName = "Version")]
        public SerializableVersion Version { get; set; }

        [JsonProperty("vendor")]
        [JsonPropertyName("vendor")]
        [XmlElement(ElementName = "Vendor")]
        public string Vendor { get; set; }

        [JsonProperty("installedDate")]
        [JsonPropertyName("installedDate")]
        [XmlElement(ElementName = "InstalledDate")]
        public string InstalledDate { get; set; }

        [JsonProperty("regKey")]
        [JsonPropertyName("regKey")]
        [XmlElement(ElementName = "RegKey")]
        public string RegKey { get; set; }

        [JsonProperty("upgradeCode")]
        [JsonPropertyName("upgradeCode")]
        [XmlElement(ElementName = "UpgradeCode")]
        public string UpgradeCode { get; set; }

        [JsonProperty("is64")]
        [JsonPropertyName("is64")]
        [XmlElement(ElementName = "Is64")]
        public string Is64 { get; set; }

        /// <summary>
        /// In XML this is a Solutions wrapper holding one UpdateInfo element per entry. It is not
        /// part of Equals, GetHashCode or CompareTo, so entries that differ only in their solutions
        /// are equal.
        /// </summary>
        [JsonProperty("solutions")]
        [JsonPropertyName("solutions")]
        [XmlArray(ElementName = "Solutions")]
        [XmlArrayItem(ElementName = "UpdateInfo")]
        public List<ReferenceUpdateInfo> Solutions { get; set; }

        protected string DebuggerDisplay => $"Software - {ToString()}";

        public override string ToString() => $"Name: {Name}, Version: {Version}";


        /// <summary>
        /// Non-generic ordering for code that works on object. Null sorts before any instance, so
        /// the method returns 1. An argument of another type throws ArgumentException, and a
        /// Software goes to the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (ReferenceEquals(this, obj))
            {
                return 0;
            }
            
            if (!(obj is Software other))
            {
                throw new ArgumentException("Object must be of type Software");
            }

            return CompareTo(other);
        }

        public int CompareTo(Software other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }
            
            if (other is null)
            {
                return 1;
            }

            // Name decides first, ignoring case. "adobe" and "Adobe" tie here and fall through to
            // Version, while "Alpha" against "beta" returns a negative value. A null Name sorts
            // before any non-null Name.
            var nameComparison = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
            if (nameComparison != 0)
            {
                return nameComparison;
            }

            // Comparer<T>.Default orders a null Version before a non-null one and otherwise uses
            // SerializableVersion's own comparison. Vendor, ignoring case, breaks any remaining
            // tie.
            var versionComparison = Comparer<SerializableVersion>.Default.Compare(Version, other.Version);
            return versionComparison != 0 ? versionComparison : string.Compare(Vendor, other.Vendor, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(Software other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) 
                && Equals(Version, other.Version)
                && string.Equals(Vendor, other.Vendor, StringComparison.OrdinalIgnoreCase)
                && string.Equals(InstalledDate, other.InstalledDate, StringComparison.OrdinalIgnoreCase)
                && string.Equals(RegKey, other.RegKey, StringComparison.OrdinalIgnoreCase)
                && string.Equals(UpgradeCode, other.UpgradeCode, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Is64, other.Is64, StringComparison.OrdinalIgnoreCase);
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
            // The exact runtime type must match, so an instance of a class derived from Software
            // never equals a plain Software, even with identical values.
            return obj.GetType() == GetType() && Equals((Software)obj);
        }

        public override int GetHashCode()
        {
            var hashTool = new HashCode();
            // Each string is hashed with the same OrdinalIgnoreCase comparer that Equals uses, so
            // values differing only in case hash alike. Null becomes "" first, so null and ""
            // share a hash even though Equals tells them apart; that is allowed, because equal
            // objects still get equal hashes.
            hashTool.Add(Name ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Version ?? (SerializableVersion)string.Empty);
            hashTool.Add(Vendor ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(InstalledDate ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(RegKey ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(UpgradeCode ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Is64 ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            return hashTool.ToHashCode();
        }

        /// <summary>
        /// Static object.Equals returns true for two nulls and false for one null, and otherwise
        /// calls the overridden Equals(object), so the operators keep the same rules.
        /// </summary>
        public static bool operator ==(Software left, Software right) => Equals(left, right);

        public static bool operator !=(Software left, Software right) => !Equals(left, right);

        public Software()
        {
        }
    }
}
