/*
 * Holds a list of prerequisite names, written as repeated Prerequisite elements under a
 * Prerequisites root, plus a separate Count attribute. Equality needs the same names in the same
 * order and a Count equal when case is ignored. GetHashCode mirrors that by hashing the names in
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Prerequisites")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class Prerequisite : IEquatable<Prerequisite>
    {
        /// <summary>
        /// A null list and an empty list are different for Equals. A null list matches only another
        /// null list.
        /// </summary>
        [XmlElement(ElementName = "Prerequisite")]
        [JsonProperty("prerequisite")]
        [JsonPropertyName("prerequisite")]
        public List<string> Prerequisites { get; set; }
        /// <summary>
        /// Count is stored and compared as text on its own. Nothing here checks it against the
        /// number of entries in Prerequisites.
        /// </summary>
        [XmlAttribute(AttributeName = "Count")]
        [JsonProperty("count")]
        [JsonPropertyName("count")]
        public string Count { get; set; }

        /// <inheritdoc />
        protected string DebuggerDisplay => $"Prerequisite - {ToString()}";

        /// <inheritdoc />
        public override string ToString() => $"Prerequisites: {Prerequisites?.Count}, Count: {Count}";

        /// <inheritdoc />
        public bool Equals(Prerequisite other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // SequenceEqual uses the default string comparer, so entries must match
            // case-sensitively and in order. For example, ["a","b"] differs from ["b","a"] and
            // from ["A","b"], whereas Count ignores case.
            bool samePrerequisites = ReferenceEquals(Prerequisites, other.Prerequisites)
                                     || (Prerequisites != null && other.Prerequisites != null && Prerequisites.SequenceEqual(other.Prerequisites));
            return samePrerequisites && String.Equals(Count, other.Count, StringComparison.OrdinalIgnoreCase);
        }
        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((Prerequisite)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            // The list is hashed by content, entry by entry in order, so Prerequisite objects
            // that Equals reports as equal hash the same even with separate list
            // instances.
            if (this.Prerequisites != null)
            {
                foreach (string prerequisite in this.Prerequisites)
                {
                    // Entries are added with the default comparer to match SequenceEqual's
                    // case-sensitive check.
                    hashAssembler.Add(prerequisite);
                }
            }
            hashAssembler.Add(this.Count, StringComparer.OrdinalIgnoreCase);

            return hashAssembler.ToHashCode();
        }

        public static bool operator ==(Prerequisite left, Prerequisite right) => Equals(left, right);

        public static bool operator !=(Prerequisite left, Prerequisite right) => !Equals(left, right);
    }
}
