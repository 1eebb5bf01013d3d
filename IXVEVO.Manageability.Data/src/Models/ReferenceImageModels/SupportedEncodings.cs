/*
 * Holds an encoding name and a count in reference-image data. It is written to JSON, and to XML
 * with Encoding as a child element and Count as an attribute. Equals and GetHashCode use both
 * values, ignoring case, while ordering uses only Encoding.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "SupportedEncodings")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SupportedEncodings : IEquatable<SupportedEncodings>, IComparable<SupportedEncodings>, IComparable
    {
        [JsonProperty("encoding")]
        [JsonPropertyName("encoding")]
        [XmlElement(ElementName = "Encoding")]
        public string Encoding { get; set; }

        /// <summary>
        /// Written as a Count attribute on the SupportedEncodings element. Because it is a string
        /// it is compared as text, so "10" and "010" are different values.
        /// </summary>
        [JsonProperty("count")]
        [JsonPropertyName("count")]
        [XmlAttribute(AttributeName = "Count")]
        public string Count { get; set; }

        protected string DebuggerDisplay => $"SupportedEncodings - {ToString()}";
        
        public override string ToString() => "Encoding: " + Encoding;

        public int CompareTo(object obj)
        {
            // Null sorts before any instance, and an argument of another type throws
            // ArgumentException.
            if (obj == null)
            {
                return 1;
            }
            if (ReferenceEquals(this, obj))
            {
                return 0;
            }
            
            if (!(obj is SupportedEncodings other))
            {
                throw new ArgumentException("Object must be of type SupportedEncodings");
            }

            return CompareTo(other);
        }

        public int CompareTo(SupportedEncodings other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            // Ordering ignores Count. Two objects with Encoding "utf-8" and "UTF-8" but counts "1"
            // and "2" compare as 0, yet Equals returns false.
            return (other is null) ? (1) : (string.Compare(Encoding, other.Encoding, StringComparison.OrdinalIgnoreCase));
        }

        public bool Equals(SupportedEncodings other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(Encoding, other.Encoding, StringComparison.OrdinalIgnoreCase) && 
                string.Equals(Count, other.Count, StringComparison.OrdinalIgnoreCase);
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
            return obj.GetType() == GetType() && Equals((SupportedEncodings)obj);
        }

        public override int GetHashCode()
        {
            var hashTool = new HashCode();
            // Both values are hashed with the same OrdinalIgnoreCase comparer that Equals uses, so
            // objects equal under Equals get the same hash.
            hashTool.Add(Encoding, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Count, StringComparer.OrdinalIgnoreCase);
            return hashTool.ToHashCode();
        }
        
        /// <summary>
        /// Static object.Equals deals with null on either side before reaching the overridden
        /// Equals(object).
        /// </summary>
        public static bool operator ==(SupportedEncodings left, SupportedEncodings right) => Equals(left, right);

        public static bool operator !=(SupportedEncodings left, SupportedEncodings right) => !Equals(left, right);
        
        public SupportedEncodings() { }
    }
}
