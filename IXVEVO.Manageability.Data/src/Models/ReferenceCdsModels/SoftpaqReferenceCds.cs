/*
 * Holds one softpaq entry as the plain text of its XML element, with no attributes or children. It
 * has no XmlRoot, so the element name comes from the XmlArrayItem on DocReferenceCds.Softpaqs.
 * Equality and the hash both apply the ordinal, case-insensitive rule to that single string.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceCdsModels
{
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqReferenceCds : IEquatable<SoftpaqReferenceCds>
    {
        #region Data Members

        /// <summary>
        /// XmlText binds the element content, so &lt;Softpaq&gt;text&lt;/Softpaq&gt; gives Softpaq
        /// "text". In JSON the entry is an object with a softpaq key rather than a bare string.
        /// </summary>
        [XmlText]
        [JsonProperty("softpaq")]
        public string Softpaq { get; set; }

        #endregion

        #region IEquatable<SoftpaqReferenceCds> Members

        public bool Equals(SoftpaqReferenceCds other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two nulls are equal, and "abc" equals "ABC".
            return string.Equals(Softpaq, other.Softpaq, StringComparison.OrdinalIgnoreCase);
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

            // Only the exact same runtime type can be equal.
            return obj.GetType() == GetType() && Equals((SoftpaqReferenceCds) obj);
        }

        public override int GetHashCode()
        {
            // Null is hashed as "", so a null value and an empty one share a hash even though
            // Equals treats them as different.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Softpaq ?? "");
        }

        public static bool operator ==(SoftpaqReferenceCds left, SoftpaqReferenceCds right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqReferenceCds left, SoftpaqReferenceCds right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            return "SoftpaqReferenceCds: " + Softpaq;
        }

        private string DebuggerDisplay => "SoftpaqReferenceCds - " + ToString();

        #endregion
    }
}
