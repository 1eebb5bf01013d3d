using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Represents the 'SecureBoot' element of the XML file
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "SecureBoot")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SecureBoot : IEquatable<SecureBoot>, IComparable<SecureBoot>, IComparable
    {
        /// <summary>
        /// Value of whether Setup Mode is set to 1
        /// OptimalReference or CommercialReference:
        /// SetupMode = 0 (Maintenance Mode). Secure Boot is disabled. Setup Mode and Audit Mode are enabled.
        /// SetupMode = 1 (Custom Mode). Secure Boot is disabled. Setup Mode and Audit Mode are disabled.
        /// SetupMode = 2 (User Mode) Secure Boot is enabled. Setup Mode and Audit Mode are disabled
        /// SetupMode = 3 (Auditing Mode) Secure Boot is disabled. Setup Mode is enabled. Audit mode is disabled.
        /// </summary>
        /// <remarks>
        /// 1.16.21 - new value: 3
        /// </remarks>
        [XmlElement(ElementName = "SetupMode")]
        [JsonProperty("setupMode")]
        [JsonPropertyName("setupMode")]
        public string SetupMode { get; set; }

        /// <summary>
        /// Value of whether Secure Boot is enabled
        /// OptimalReference or CommercialReference:
        /// 0 - Disabled
        /// 1 - Enabled
        /// </summary>
        [XmlElement(ElementName = "SecureBoot")]
        [JsonProperty("secureBoot")]
        [JsonPropertyName("secureBoot")]
        public string SecureBootIndicator { get; set; }

        protected string DebuggerDisplay => $"SecureBoot - {this}";

        public override string ToString()
        {
            return $"SetupMode: {SetupMode}, SecureBootIndicator: {SecureBootIndicator}";
        }

        /// <summary>
        /// The non-generic overload sorts null before any instance and throws for objects of
        /// another type.
        /// </summary>
        public int CompareTo(object obj) {
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            if (!(obj is SecureBoot other)) throw new ArgumentException("Object must be of type SecureBoot");
            return CompareTo(other);
        }

        /// <summary>
        /// Orders by SetupMode, then by SecureBootIndicator, both case-insensitive ordinal. The
        /// values are compared as text, not numbers, so "10" would sort before "2".
        /// </summary>
        public int CompareTo(SecureBoot other) {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            var setupModeComparison = string.Compare(SetupMode, other.SetupMode, StringComparison.OrdinalIgnoreCase);
            return setupModeComparison != 0
                ? setupModeComparison
                : string.Compare(SecureBootIndicator, other.SecureBootIndicator, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Equality uses the same two fields and comparison rules as CompareTo, so CompareTo
        /// returns 0 exactly when Equals is true.
        /// </summary>
        public bool Equals(SecureBoot other) {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(SetupMode, other.SetupMode, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(SecureBootIndicator, other.SecureBootIndicator, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return obj.GetType() == GetType() && Equals((SecureBoot) obj);
        }

        /// <summary>
        /// Nulls become an empty string, and case-insensitive hashing keeps this consistent with
        /// Equals.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = default(HashCode);
            hashCode.Add(SetupMode ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SecureBootIndicator ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(SecureBoot left, SecureBoot right) => Equals(left, right);
        public static bool operator !=(SecureBoot left, SecureBoot right) => !Equals(left, right);
    }
}
