/*
 * Describes a partition as six text fields, serialized to XML and JSON, with value equality,
 * hashing and ordering. All comparisons are ordinal and ignore case. CompareTo walks the fields in
 * declaration order and stops at the first difference. Equals requires all six fields to match, so
 * CompareTo returns 0 exactly when Equals(Partition) is true.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Partition")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class Partition : IEquatable<Partition>, IComparable<Partition>, IComparable
    {
        /// <summary>
        /// Index, StartingOffset and Size are text, so they order character by character, not
        /// numerically. For example, Index "10" sorts before "9" because '1' precedes '9'.
        /// </summary>
        [XmlElement(ElementName = "Index")]
        [JsonProperty("index")]
        [JsonPropertyName("index")]
        public string Index { get; set; }
        [XmlElement(ElementName = "DeviceName")]
        [JsonProperty("deviceName")]
        [JsonPropertyName("deviceName")]
        public string DeviceName { get; set; }
        /// <summary>
        /// Guid is plain text too. Two values that differ only in letter case are equal, but
        /// differently formatted spellings of the same identifier are not.
        /// </summary>
        [XmlElement(ElementName = "GUID")]
        [JsonProperty("guid")]
        [JsonPropertyName("guid")]
        public string Guid { get; set; }
        [XmlElement(ElementName = "Type")]
        [JsonProperty("type")]
        [JsonPropertyName("type")]
        public string Type { get; set; }
        [XmlElement(ElementName = "StartingOffset")]
        [JsonProperty("startingOffset")]
        [JsonPropertyName("startingOffset")]
        public string StartingOffset { get; set; }
        [XmlElement(ElementName = "Size")]
        [JsonProperty("size")]
        [JsonPropertyName("size")]
        public string Size { get; set; }

        /// <inheritdoc />
        protected string DebuggerDisplay => $"Partition - {ToString()}";

        /// <inheritdoc />
        public override string ToString() => $"Index: {Index}, DeviceName: {DeviceName}, Size: {Size}";

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // A null argument sorts first. An argument that is not a Partition throws
            // ArgumentException.
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            return obj is Partition item ? CompareTo(item) : throw new ArgumentException($"Object must be of type {nameof(Partition)}");
        }

        /// <inheritdoc />
        public int CompareTo(Partition other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            // Each stage moves to the next field only on a tie. A null field sorts before any
            // non-null value in the same position.
            int indexComparison = String.Compare(this.Index, other.Index, StringComparison.OrdinalIgnoreCase);
            if (indexComparison != 0) return indexComparison;
            int deviceNameComparison = String.Compare(this.DeviceName, other.DeviceName, StringComparison.OrdinalIgnoreCase);
            if (deviceNameComparison != 0) return deviceNameComparison;
            int guidComparison = String.Compare(this.Guid, other.Guid, StringComparison.OrdinalIgnoreCase);
            if (guidComparison != 0) return guidComparison;
            int typeComparison = String.Compare(this.Type, other.Type, StringComparison.OrdinalIgnoreCase);
            if (typeComparison != 0) return typeComparison;
            int startingOffsetComparison = String.Compare(this.StartingOffset, other.StartingOffset, StringComparison.OrdinalIgnoreCase);
            if (startingOffsetComparison != 0) return startingOffsetComparison;

            // Size is the final tiebreaker, so when all six fields match the result is 0.
            return String.Compare(this.Size, other.Size, StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc />
        public bool Equals(Partition other)
        {
            if (other is null) return false;

            if (ReferenceEquals(this, other)) return true;

            // The check stops at the first mismatching field, and null matches only null.
            return String.Equals(Index, other.Index, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(DeviceName, other.DeviceName, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(Guid, other.Guid, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(Type, other.Type, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(StartingOffset, other.StartingOffset, StringComparison.OrdinalIgnoreCase) &&
                   String.Equals(Size, other.Size, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) return false;

            if (ReferenceEquals(this, obj)) return true;

            // This is an exact runtime type check, so an instance of a derived class never equals
            // a base Partition here or through ==.
            return obj.GetType() == GetType() && Equals((Partition)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            // The same comparer and the same six fields as Equals keep equal partitions hashing
            // alike. Null fields contribute 0.
            hashAssembler.Add(this.Index, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.DeviceName, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Guid, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Type, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.StartingOffset, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Size, StringComparer.OrdinalIgnoreCase);

            return hashAssembler.ToHashCode();
        }

        public static bool operator ==(Partition left, Partition right) => Equals(left, right);

        public static bool operator !=(Partition left, Partition right) => !Equals(left, right);
    }
}
