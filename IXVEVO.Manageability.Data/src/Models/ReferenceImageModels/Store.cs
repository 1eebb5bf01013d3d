/*
 * Describes a named store of certificates in reference-image data, serialized to JSON and XML.
 * Equality needs a case-insensitive Name match and the same certificates in the same order.
 * Ordering looks at Name alone.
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
    [XmlRoot(ElementName = "Store")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Store : IEquatable<Store>, IComparable<Store>, IComparable
    {
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Because XmlElement sits on a list, each certificate is written as its own Cert element
        /// directly inside Store, with no wrapper element.
        /// </summary>
        [JsonProperty("cert")]
        [JsonPropertyName("cert")]
        [XmlElement(ElementName = "Cert")]
        public List<Certificate> Certificates { get; set; }

        protected string DebuggerDisplay => $"Store - {ToString()}";
        
        public override string ToString() => "Name: " + Name;

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            if (ReferenceEquals(this, obj))
            {
                return 0;
            }
            
            if (!(obj is Store other))
            {
                throw new ArgumentException("Object must be of type Store");
            }

            return CompareTo(other);
        }

        public int CompareTo(Store other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }
            
            // Only Name is compared, so stores with the same name but different certificates sort
            // as equal while Equals tells them apart.
            return (other is null) ? (1) : (string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Equals(Store other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The lists match when they are the same reference, which covers both being null, or
            // when both are non-null with pairwise-equal items in the same order. A null list
            // never equals an empty one.
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) 
                && (ReferenceEquals(Certificates, other.Certificates) || (Certificates != null && other.Certificates != null && Certificates.SequenceEqual(other.Certificates)));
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
            // The exact runtime type must match, so a derived instance never equals a plain Store.
            return obj.GetType() == GetType() && Equals((Store)obj);
        }

        /// <summary>
        /// Certificates is added to the hash item by item, in order.
        /// </summary>
        public override int GetHashCode()
        {
            var hashTool = new HashCode();
            hashTool.Add(Name, StringComparer.OrdinalIgnoreCase);
            // A null list adds nothing to the hash, just as an empty list does. That is allowed,
            // since stores that are equal under Equals still hash alike.
            foreach (var cert in Certificates ?? Enumerable.Empty<Certificate>()) hashTool.Add(cert);
            return hashTool.ToHashCode();
        }

        public static bool operator ==(Store left, Store right) => Equals(left, right);

        public static bool operator !=(Store left, Store right) => !Equals(left, right);

        public Store()
        {
        }
    }
}
