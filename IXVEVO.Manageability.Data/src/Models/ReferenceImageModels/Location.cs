/*
 * A named location that also carries a Store, serialized to XML and JSON. Ordering uses only Name,
 * while Equals and GetHashCode use both Name and Store. As a result, two locations with the same
 * name and different stores sort as equal yet are not Equals.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Location")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class Location : IEquatable<Location>, IComparable<Location>, IComparable
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "Store")]
        [JsonProperty("store")]
        [JsonPropertyName("store")]
        public Store Store { get; set; }

        /// <inheritdoc />
        protected string DebuggerDisplay => $"Location - {ToString()}";

        /// <inheritdoc />
        public override string ToString() => $"Name: {Name}";

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // A null argument sorts first. An argument that is not a Location throws
            // ArgumentException.
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            return obj is Location item ? CompareTo(item) : throw new ArgumentException($"Object must be of type {nameof(Location)}");
        }

        /// <inheritdoc />
        public int CompareTo(Location other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            // Comparison is ordinal and ignores case, so "Lab" and "lab" return 0, and a null Name
            // sorts before any non-null one.
            return String.Compare(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }
        /// <inheritdoc />
        public bool Equals(Location other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Store goes through static object.Equals, so two null Stores match, and otherwise
            // Store's own Equals decides.
            return String.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && Equals(Store, other.Store);
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((Location)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            hashAssembler.Add(this.Name, StringComparer.OrdinalIgnoreCase);
            // Store contributes its own GetHashCode, or 0 when it is null.
            hashAssembler.Add(this.Store);

            return hashAssembler.ToHashCode();
        }

        public static bool operator ==(Location left, Location right) => Equals(left, right);

        public static bool operator !=(Location left, Location right) => !Equals(left, right);
    }
}
