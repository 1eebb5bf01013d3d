/*
 * Holds three status flags as strings rather than booleans, so whatever text the source contains
 * is kept as it is. Equality compares all three without regard to case, so "True" equals "true".
 * GetHashCode uses the same comparer so that equal instances hash alike.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>WinMagic information.</summary>
    [Serializable]
    [XmlRoot(ElementName = "WinMagic")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class WinMagic : IEquatable<WinMagic>
    {
        #region Properties
        /// <summary>Is Active.</summary>
        [XmlElement(ElementName = "IsActive")]
        [JsonProperty("isActive")]
        [JsonPropertyName("isActive")]
        public string IsActive { get; set; }

        /// <summary>Is Secure Doc Installed.</summary>
        [XmlElement(ElementName = "IsSecureDocInstalled")]
        [JsonProperty("isSecureDocInstalled")]
        [JsonPropertyName("isSecureDocInstalled")]
        public string IsSecureDocInstalled { get; set; }

        /// <summary>Is HPDE Installed.</summary>
        [XmlElement(ElementName = "IsHPDEInstalled")]
        [JsonProperty("isHpdeInstalled")]
        [JsonPropertyName("isHpdeInstalled")]
        public string IsHpdeInstalled { get; set; }

        #endregion

        #region Methods
        protected string DebuggerDisplay => "WinMagic - " + ToString();

        public override string ToString()
        {
            // IsHpdeInstalled is left out of the display text, although Equals still compares it.
            return $"IsActive: {IsActive}, IsSecureDocInstalled: {IsSecureDocInstalled}";
        }
        #endregion

        #region Overrides

        public bool Equals(WinMagic other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // All three flags must match, ignoring case. A null flag matches only another null,
            // not an empty string.
            return string.Equals(IsActive, other.IsActive, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(IsSecureDocInstalled, other.IsSecureDocInstalled, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(IsHpdeInstalled, other.IsHpdeInstalled, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact runtime type match keeps derived instances from equalling a plain
            // WinMagic.
            return obj.GetType() == GetType() && Equals((WinMagic)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();

            // A null flag becomes an empty string before hashing, so null and "" hash alike.
            hashCode.Add(IsActive ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(IsSecureDocInstalled ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(IsHpdeInstalled ?? string.Empty, StringComparer.OrdinalIgnoreCase);

            return hashCode.ToHashCode();
        }

        public static bool operator ==(WinMagic left, WinMagic right)
        {
            // Uses static object.Equals, so null on either side is handled before the typed
            // comparison runs.
            return Equals(left, right);
        }

        public static bool operator !=(WinMagic left, WinMagic right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
