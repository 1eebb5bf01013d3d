/*
 * Describes one firmware entry by type, model id, device id, subtype, class GUID and version, with
 * a list of update solutions attached. Ordering and equality check the same six fields in the same
 * order: the five strings ignoring case, and the version through SerializableVersion's own
 * comparer and Equals. The hash mixes those same six fields. The == and != operators pass through
 * object.Equals to the override, which demands matching runtime types before the field check.
 */
using System;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using JsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{

    /// <summary>
    /// A firmware entry. Solutions is serialized and hashed, but it is left out of ordering and
    /// equality.
    /// </summary>
    [XmlRoot("Firmware")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class Firmware : IEquatable<Firmware>, IComparable<Firmware>, IComparable
    {
        [XmlElement(ElementName = "Type")]
        [JsonProperty("type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("type")]
        public string Type { get; set; }
        [XmlElement(ElementName = "ModelId")]
        [JsonProperty("modelId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("modelId")]
        public string ModelId { get; set; }
        [XmlElement(ElementName = "DeviceId")]
        [JsonProperty("deviceId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        public string DeviceId { get; set; }
        [XmlElement(ElementName = "Subtype")]
        [JsonProperty("subtype")]
        [global::System.Text.Json.Serialization.JsonPropertyName("subtype")]
        public string Subtype { get; set; }
        /// <summary>
        /// ClassGuid is compared as text, so differences in braces or formatting make two otherwise
        /// identical GUIDs unequal.
        /// </summary>
        [XmlElement(ElementName = "ClassGuid")]
        [JsonProperty("classGuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("classGuid")]
        public string ClassGuid { get; set; }
        /// <summary>
        /// Version is ordered with Comparer&lt;SerializableVersion&gt;.Default and matched with
        /// object.Equals, so its behavior rests on that type's own comparison and equality.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public SerializableVersion Version { get; set; }
        /// <summary>
        /// In XML, Solutions is a wrapper element named Solutions holding UpdateInfo children,
        /// unlike the flat repeated elements used for the other lists.
        /// </summary>
        [XmlArray(ElementName = "Solutions")]
        [XmlArrayItem(ElementName = "UpdateInfo")]
        [JsonProperty("solutions")]
        [global::System.Text.Json.Serialization.JsonPropertyName("solutions")]
        public List<ReferenceUpdateInfo> Solutions { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Subtype, ClassGuid and Solutions are not shown, so two entries with the same text
            // here can still differ.
            return $"Type: {Type}, ModelId: {ModelId}, Version: {Version}, DeviceId: {DeviceId}";
        }

        protected string DebuggerDisplay => $"Firmware - {ToString()}";

        public int CompareTo(object obj)
        {
            if (ReferenceEquals(null, obj)) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            // The is test lets a subclass through, unlike the exact GetType check in
            // Equals(object); a non-Firmware argument throws.
            if (!(obj is Firmware firmware))
                throw new ArgumentException("Object must be of type Firmware");

            return CompareTo(firmware);
        }

        /// <summary>
        /// Ordering runs type, model id, device id, subtype, class GUID, all case-insensitive
        /// ordinal, then version.
        /// </summary>
        public int CompareTo(Firmware other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            // Example: Type "BIOS" against "bios" compares as 0, so ModelId decides; if ModelId
            // ties too, a null DeviceId sorts before "D1".
            var typeComparison = string.Compare(Type, other.Type, StringComparison.OrdinalIgnoreCase);
            if (typeComparison != 0) return typeComparison;
            var modelIdComparison = string.Compare(ModelId, other.ModelId, StringComparison.OrdinalIgnoreCase);
            if (modelIdComparison != 0) return modelIdComparison;
            var deviceIdComparison = string.Compare(DeviceId, other.DeviceId, StringComparison.OrdinalIgnoreCase);
            if (deviceIdComparison != 0) return deviceIdComparison;
            var subtypeComparison = string.Compare(Subtype, other.Subtype, StringComparison.OrdinalIgnoreCase);
            if (subtypeComparison != 0) return subtypeComparison;
            var classGuidComparison = string.Compare(ClassGuid, other.ClassGuid, StringComparison.OrdinalIgnoreCase);
            // Version is reached only when all five strings tie ignoring case.
            return classGuidComparison != 0 ? classGuidComparison : Comparer<SerializableVersion>.Default.Compare(Version, other.Version);
        }

        public bool Equals(Firmware other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // These are the fields CompareTo uses, so two entries that differ only in Solutions
            // are equal and also compare as 0.
            return string.Equals(Type, other.Type, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(ModelId, other.ModelId, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(DeviceId, other.DeviceId, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(Subtype, other.Subtype, StringComparison.OrdinalIgnoreCase) 
                && string.Equals(ClassGuid, other.ClassGuid, StringComparison.OrdinalIgnoreCase) 
                && Equals(Version, other.Version);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requiring the same runtime type keeps a subclass instance unequal to a plain
            // Firmware.
            return obj.GetType() == GetType() && Equals((Firmware)obj);
        }

        /// <summary>
        /// Solutions is not checked in Equals, so it is left out of the hash too.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // A null string is hashed as an empty one. Null and empty then hash alike even though
            // Equals tells them apart, which only adds a collision and keeps equal entries hashing
            // alike.
            hashCode.Add(Type ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ModelId ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DeviceId ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Subtype ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ClassGuid ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            // String.Empty is converted to a SerializableVersion through that type's own
            // conversion, so a null version hashes as whatever that conversion yields.
            hashCode.Add(Version ?? (SerializableVersion)String.Empty);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(Firmware left, Firmware right)
        {
            // object.Equals is true for two nulls and false when only one side is null; otherwise
            // it calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(Firmware left, Firmware right)
        {
            return !Equals(left, right);
        }
    }
}
