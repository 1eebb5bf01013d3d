/*
 * Abstract base for products described by Name, State, Timestamp and Status text. These are
 * serialized to XML in that fixed element order and also to JSON. Subclasses inherit ordering by
 * these four fields in turn and case-insensitive equality over the same fields. Nothing here
 * compares members a subclass adds.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Product")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public abstract class Product : IEquatable<Product>, IComparable<Product>, IComparable
    {
        /// <summary>
        /// XmlSerializer requires Order on every element of a class once one member uses it, so a
        /// new element here needs an Order value as well.
        /// </summary>
        [XmlElement(ElementName = "Name", Order = 1)]
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "State", Order = 2)]
        [JsonProperty("state")]
        [JsonPropertyName("state")]
        public string State { get; set; }
        /// <summary>
        /// Timestamp is plain text, so two spellings of the same moment are unequal, and ordering
        /// follows characters rather than time.
        /// </summary>
        [XmlElement(ElementName = "Timestamp", Order = 3)]
        [JsonProperty("timestamp")]
        [JsonPropertyName("timestamp")]
        public string Timestamp { get; set; }
        [XmlElement(ElementName = "Status", Order = 4)]
        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public string Status { get; set; }
        /// <inheritdoc />
        protected string DebuggerDisplay => $"Product - {ToString()}";

        /// <inheritdoc />
        public override string ToString() => $"Name: {Name}, State: {State}, Timestamp: {Timestamp}, Status: {Status}";

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // A null argument sorts first. An argument that is not a Product throws
            // ArgumentException.
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            return obj is Product item ? CompareTo(item) : throw new ArgumentException($"Object must be of type {nameof(Product)}");
        }

        /// <inheritdoc />
        public int CompareTo(Product other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            // Fields are compared ordinally, ignoring case, and the next field is consulted only
            // on a tie. A null value sorts before any non-null one.
            int nameComparison = String.Compare(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
            if (nameComparison != 0) return nameComparison;
            int stateComparison = String.Compare(this.State, other.State, StringComparison.OrdinalIgnoreCase);
            if (stateComparison != 0) return stateComparison;
            int timestampComparison = String.Compare(this.Timestamp, other.Timestamp, StringComparison.OrdinalIgnoreCase);
            if (timestampComparison != 0) return timestampComparison;

            return String.Compare(this.Status, other.Status, StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc />
        public bool Equals(Product other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // This overload does not check runtime types, so instances of two different subclasses
            // with equal fields are equal through it. Equals(object) and == add the exact-type
            // check.
            return String.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && String.Equals(State, other.State, StringComparison.OrdinalIgnoreCase) && String.Equals(Timestamp, other.Timestamp, StringComparison.OrdinalIgnoreCase) && String.Equals(Status, other.Status, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((Product)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            // Null members are hashed as empty strings with the case-insensitive comparer, so
            // field values that Equals treats as equal produce equal hashes.
            hashAssembler.Add(this.Name ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.State ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Timestamp ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Status ?? String.Empty, StringComparer.OrdinalIgnoreCase);

            return hashAssembler.ToHashCode();
        }

        /// <summary>
        /// Two nulls yield true. Otherwise the virtual Equals(object) runs, so instances of
        /// different subclasses are unequal even when their fields match.
        /// </summary>
        public static bool operator ==(Product left, Product right) => Equals(left, right);

        public static bool operator !=(Product left, Product right) => !Equals(left, right);
    }
}
