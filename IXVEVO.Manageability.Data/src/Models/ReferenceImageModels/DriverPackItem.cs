/*
 * Holds one driver pack item, a name plus a SerializableVersion, and serializes it to XML and to
 * both JSON libraries under matching element and property names. Ordering and equality both look
 * at the name ignoring case and then at the version. The == and != operators go through
 * object.Equals to the Equals(object) override, which requires the same runtime type before
 * comparing fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using System.Xml.Serialization;
using JsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// A driver pack item, ordered and matched by name (case-insensitive) and then version.
    /// </summary>
    [XmlRoot(ElementName = "DPItem")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class DriverPackItem : IEquatable<DriverPackItem>, IComparable<DriverPackItem>, IComparable
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public SerializableVersion Version { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"Name: {Name}, Version: {Version}";
        }

        protected string DebuggerDisplay => $"DriverPackItem - {ToString()}";

        public int CompareTo(object obj)
        {
            // A null argument gives 1, so any instance sorts after null.
            if (ReferenceEquals(null, obj)) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            // The is test accepts a subclass of DriverPackItem, while Equals(object) below demands
            // the exact runtime type; any other argument type throws instead of returning a value.
            if (!(obj is DriverPackItem driverPackItem))
                throw new ArgumentException("Object must be of type DriverPackItem");

            return CompareTo(driverPackItem);
        }

        /// <summary>
        /// Version is ordered by the default comparer of SerializableVersion, so it uses that
        /// type's own ordering.
        /// </summary>
        public int CompareTo(DriverPackItem other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            var nameComparison = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
            // Example: "Intel" and "INTEL" give a name comparison of 0, so the two versions decide
            // the result; "Audio" against "Video" returns a negative value without looking at the
            // versions.
            return nameComparison != 0 ? nameComparison : Comparer<SerializableVersion>.Default.Compare(Version, other.Version);
        }

        public bool Equals(DriverPackItem other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals is true when both versions are null and false when only one
            // is; otherwise it calls the version's own Equals.
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && Equals(Version, other.Version);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The GetType check makes an instance of a subclass unequal to a plain DriverPackItem
            // even when every field matches.
            return obj.GetType() == GetType() && Equals((DriverPackItem)obj);
        }

        /// <summary>
        /// A null name or version is replaced by an empty value before hashing. This gives nulls a
        /// stable hash that does not depend on Add's null handling.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(Name ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Version ?? (SerializableVersion)String.Empty);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(DriverPackItem left, DriverPackItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DriverPackItem left, DriverPackItem right)
        {
            return !Equals(left, right);
        }
    }
}
