/*
 * Holds the identity of one app package listed under a Softpaq as seven strings read from child
 * elements. Equality and hashing cover all seven strings with ordinal, case-insensitive
 * comparison. Two records differing only in letter case are equal and hash alike, for example
 * Architecture "x64" against "X64". Any field with different text makes them unequal.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("Appx")]
    [Serializable]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class SoftpaqInfoAppx : IEquatable<SoftpaqInfoAppx>
    {
        [XmlElement("Name")]
        [JsonProperty("name")]
        public string Name { get; set; }
        [XmlElement("FamilyName")]
        [JsonProperty("familyName")]
        public string FamilyName { get; set; }
        [XmlElement("FullName")]
        [JsonProperty("fullName")]
        public string FullName { get; set; }
        [XmlElement("Publisher")]
        [JsonProperty("publisher")]
        public string Publisher { get; set; }
        [XmlElement("ResourceId")]
        [JsonProperty("resourceId")]
        public string ResourceId { get; set; }
        [XmlElement("Version")]
        [JsonProperty("version")]
        public string Version { get; set; }
        [XmlElement("Architecture")]
        [JsonProperty("architecture")]
        public string Architecture { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoAppx)} - {ToString()}";
            }
        }

        /// <summary>
        /// Leaves out FullName and ResourceId, so two records that print identically can still be
        /// unequal.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Name)}: {Name}, {nameof(FamilyName)}: {FamilyName}, {nameof(Version)}: {Version}, {nameof(Architecture)}: {Architecture}, {nameof(Publisher)}: {Publisher}";
        }

        #region Equality Members
        public bool Equals(SoftpaqInfoAppx other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Stops at the first field that differs. A null field equals only another null, so
            // null and "" count as different.
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(FamilyName, other.FamilyName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Publisher, other.Publisher, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ResourceId, other.ResourceId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Version, other.Version, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Architecture, other.Architecture, StringComparison.OrdinalIgnoreCase);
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

            return obj.GetType() == GetType() && Equals((SoftpaqInfoAppx) obj);
        }

        /// <summary>
        /// Feeds every field that Equals compares through the same case-insensitive comparer, so
        /// equal records always get equal hashes. Null fields are accepted by HashCode.Add.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Name, StringComparer.OrdinalIgnoreCase);
            hash.Add(FamilyName, StringComparer.OrdinalIgnoreCase);
            hash.Add(FullName, StringComparer.OrdinalIgnoreCase);
            hash.Add(Publisher, StringComparer.OrdinalIgnoreCase);
            hash.Add(ResourceId, StringComparer.OrdinalIgnoreCase);
            hash.Add(Version, StringComparer.OrdinalIgnoreCase);
            hash.Add(Architecture, StringComparer.OrdinalIgnoreCase);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Both operators go through static object.Equals, which settles null on either side before
        /// calling Equals(object).
        /// </summary>
        public static bool operator ==(SoftpaqInfoAppx left, SoftpaqInfoAppx right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoAppx left, SoftpaqInfoAppx right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
