/*
 * Records one installed update as ID, description, fix comments and install date text for XML and
 * JSON. It provides case-insensitive value equality, hashing and ordering over all four fields.
 * CompareTo sorts by Id and falls through Description, FixComments and InstallDate only on ties,
 * so it returns 0 exactly when Equals(QuickFixEngineering) is true. ToString shows only Id and
 * Description.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "QFE")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class QuickFixEngineering : IEquatable<QuickFixEngineering>, IComparable<QuickFixEngineering>, IComparable
    {
        /// <summary>
        /// Id is text and orders character by character. For example, "Q5" sorts after "Q10"
        /// because '5' follows '1', and "q5" equals "Q5".
        /// </summary>
        [XmlElement(ElementName = "ID")]
        [JsonProperty("id")]
        [JsonPropertyName("id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "Description")]
        [JsonProperty("description")]
        [JsonPropertyName("description")]
        public string Description { get; set; }
        [XmlElement(ElementName = "FixComments")]
        [JsonProperty("fixComments")]
        [JsonPropertyName("fixComments")]
        public string FixComments { get; set; }
        /// <summary>
        /// InstallDate is kept as text, so ordering follows characters rather than time, and two
        /// spellings of the same day differ.
        /// </summary>
        [XmlElement(ElementName = "InstallDate")]
        [JsonProperty("installDate")]
        [JsonPropertyName("installDate")]
        public string InstallDate { get; set; }

        /// <inheritdoc />
        protected string DebuggerDisplay => $"QuickFixEngineering - {ToString()}";

        /// <inheritdoc />
        public override string ToString() => $"Id: {Id}, Description: {Description}";
        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // A null argument sorts first. An argument that is not a QuickFixEngineering throws
            // ArgumentException.
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            return obj is QuickFixEngineering item ? CompareTo(item) : throw new ArgumentException($"Object must be of type {nameof(QuickFixEngineering)}");
        }

        /// <inheritdoc />
        public int CompareTo(QuickFixEngineering other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            // Each stage compares ordinally, ignoring case, and falls through only on a tie. A
            // null field sorts before any non-null value in the same position.
            int idComparison = String.Compare(this.Id, other.Id, StringComparison.OrdinalIgnoreCase);
            if (idComparison != 0) return idComparison;
            int descriptionComparison = String.Compare(this.Description, other.Description, StringComparison.OrdinalIgnoreCase);
            if (descriptionComparison != 0) return descriptionComparison;
            int fixCommentsComparison = String.Compare(this.FixComments, other.FixComments, StringComparison.OrdinalIgnoreCase);
            if (fixCommentsComparison != 0) return fixCommentsComparison;

            return String.Compare(this.InstallDate, other.InstallDate, StringComparison.OrdinalIgnoreCase);
        }

        /// <inheritdoc />
        public bool Equals(QuickFixEngineering other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // All four fields must match ignoring case, and null matches only null. The check
            // stops at the first mismatch.
            return String.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase) && String.Equals(Description, other.Description, StringComparison.OrdinalIgnoreCase) && String.Equals(FixComments, other.FixComments, StringComparison.OrdinalIgnoreCase) && String.Equals(InstallDate, other.InstallDate, StringComparison.OrdinalIgnoreCase);
        }
        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // This is an exact runtime type check, so an instance of a derived class never equals
            // a base instance here or through ==.
            return obj.GetType() == GetType() && Equals((QuickFixEngineering)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            // Null members are hashed as empty strings with the same case-insensitive comparer
            // Equals uses, which keeps hashes consistent with equality.
            hashAssembler.Add(this.Id ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Description ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.FixComments ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.InstallDate ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            return hashAssembler.ToHashCode();
        }

        /// <summary>
        /// Two nulls compare equal. With one null operand the result is false, and otherwise the
        /// virtual Equals(object) decides.
        /// </summary>
        public static bool operator ==(QuickFixEngineering left, QuickFixEngineering right) => Equals(left, right);

        public static bool operator !=(QuickFixEngineering left, QuickFixEngineering right) => !Equals(left, right);
    }
}
