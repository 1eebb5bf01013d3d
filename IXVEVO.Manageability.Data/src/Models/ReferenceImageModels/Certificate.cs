/*
 * Describes one certificate by name, issuer, thumbprint and whether it has a private key, as a
 * record serializable to JSON and to XML under a Cert root. The three strings are matched with
 * ordinal case-insensitive rules in Equals, GetHashCode and CompareTo alike, so the three
 * operations agree. The nullable key flag is compared exactly. CompareTo(object) narrows to the
 * typed CompareTo, and the operators route through the static object.Equals into the overridden
 * Equals.
 */
#nullable enable

using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

#pragma warning disable CS0108

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName="Cert")]
    [global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Certificate : IEquatable<Certificate>, IComparable<Certificate>, IComparable
    {
        [JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        [XmlElement(ElementName="Name")]
        public string? Name {get;set;}

        [JsonProperty("issuer")]
        [global::System.Text.Json.Serialization.JsonPropertyName("issuer")]
        [XmlElement(ElementName="Issuer")]
        public string? Issuer {get;set;}

        [JsonProperty("thumbprint")]
        [global::System.Text.Json.Serialization.JsonPropertyName("thumbprint")]
        [XmlElement(ElementName="Thumbprint")]
        public string? Thumbprint {get;set;}

        [JsonProperty("hasPrivateKey")]
        [global::System.Text.Json.Serialization.JsonPropertyName("hasPrivateKey")]
        [XmlElement(ElementName="HasPrivateKey")]
        public bool? HasPrivateKey {get;set;} 
                
        /// <summary>
        /// Property for debugger
        /// </summary>
        protected string DebuggerDisplay
        {
            get
            {
                // Shares ToString's text so the debugger shows the same fields as logs do.
                return $"Certificate - {this}";
            }
        }
        
        /// <summary>
        /// Override ToString
        /// </summary>
        public override string ToString()
        {
            return $"Name: {Name}, Issuer: {Issuer}, Thumbprint: {Thumbprint}, HasPrivateKey: {HasPrivateKey}";
        }

        #region IComparable<Certificate> & IComparable

        /// <summary>
        /// CompareTo
        /// </summary>
        public int CompareTo(object? obj)
        {
            // Null sorts before any certificate, following the IComparable convention.
            if (obj == null)
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            if (!(obj is Certificate other))
            {
                // Only certificates can be ordered against each other; any other type throws
                // ArgumentException.
                throw new ArgumentException($"Object must be of type {nameof(Certificate)}");
            }

            return CompareTo(other);
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        public int CompareTo(Certificate? other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other is null)
            {
                return 1; 
            }

            // Ordering is by name, then issuer, then thumbprint, each ignoring case, and stops at
            // the first difference. A null string sorts before any value.
            var result = string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            result = string.Compare(Issuer, other.Issuer, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            result = string.Compare(Thumbprint, other.Thumbprint, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            // Nullable.Compare puts null before any value and false before true. So when all three
            // strings match, a certificate with an unknown key flag sorts first, then false, then
            // true.
            return Nullable.Compare(HasPrivateKey, other.HasPrivateKey);  
        }

        #endregion
        
        public bool Equals(Certificate? other)
        {
            if (other is null)
            {
                return false;
            }
        
            if (ReferenceEquals(this, other))
            {
                return true;
            }
        
            // The strings ignore case, so thumbprints in upper or lower hex still match. The key
            // flag uses lifted bool? equality: two nulls are equal, but null and false are not.
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Issuer, other.Issuer, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Thumbprint, other.Thumbprint, StringComparison.OrdinalIgnoreCase)
                   && HasPrivateKey == other.HasPrivateKey;
        }

        /// <summary>
        /// Equals override
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }
        
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
        
            // The exact runtime type must match, so a derived-class instance is never equal to a
            // base one.
            return obj.GetType() == GetType() && Equals((Certificate) obj);
        }
        
        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(Name, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Issuer, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Thumbprint, StringComparer.OrdinalIgnoreCase);
            // The bool? flag is hashed by its own value, with null kept distinct from false, in
            // line with the == test in Equals.
            hashCode.Add(HasPrivateKey);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// == override
        /// </summary>
        public static bool operator == (Certificate? left, Certificate? right) => Equals(left, right);

        /// <summary>
        /// != override
        /// </summary>
        public static bool operator != (Certificate? left, Certificate? right) => !Equals(left, right);
    }
}
