/*
 * Groups a reference image's BitLocker and WinMagic volume entries into two lists, named for XML
 * and both JSON libraries. Equality hands each list to the ItemsEqual extension. Hashing reads
 * only the two list lengths. No ordering is defined, and the == and != operators route through
 * Equals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;
using JsonIgnore=System.Text.Json.Serialization.JsonIgnoreAttribute;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Serialized XML uses the root element name EncryptedVolumes.
    /// </summary>
    [XmlRoot(ElementName = "EncryptedVolumes")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class EncryptedVolume : IEquatable<EncryptedVolume>
    {
        /// <summary>
        /// Each BDE element maps to one list item, with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "BDE")]
        [JsonProperty("bde")]
        [global::System.Text.Json.Serialization.JsonPropertyName("bde")]
        public List<BitLockerDriveEncryption> BitLockerDriveEncryptions { get; set; }
        [XmlElement(ElementName = "WinMagic")]
        [JsonProperty("winMagic")]
        [global::System.Text.Json.Serialization.JsonPropertyName("winMagic")]
        public List<WinMagic> WinMagic { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"BDE: {BitLockerDriveEncryptions?.Count}, WinMagic: {WinMagic?.Count}";
        }

        protected string DebuggerDisplay => $"EncryptedVolume - {ToString()}";

        /// <summary>
        /// Both lists are compared in order, so the same volumes listed differently make the
        /// instances unequal. A null list equals only a null list.
        /// </summary>
        public bool Equals(EncryptedVolume other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return BitLockerDriveEncryptions.ItemsEqual(other.BitLockerDriveEncryptions) && WinMagic.ItemsEqual(other.WinMagic);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An instance of a derived type never equals a plain EncryptedVolume, because the
            // runtime types must match exactly.
            return obj.GetType() == GetType() && Equals((EncryptedVolume)obj);
        }

        /// <summary>
        /// The list counts are combined, so equal instances with separate lists hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            // A missing list feeds -1, so it hashes apart from an empty one. For example, a null
            // BDE list with two WinMagic entries combines (-1, 2), while an empty BDE list
            // combines (0, 2).
            return HashCode.Combine(BitLockerDriveEncryptions?.Count ?? -1, WinMagic?.Count ?? -1);
        }

        public static bool operator ==(EncryptedVolume left, EncryptedVolume right)
        {
            // The static object.Equals settles null cases, then defers to Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(EncryptedVolume left, EncryptedVolume right)
        {
            return !Equals(left, right);
        }
    }
}
