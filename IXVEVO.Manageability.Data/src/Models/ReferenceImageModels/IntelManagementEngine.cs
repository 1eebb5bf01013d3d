/*
 * Two serializable models: an engine record that wraps one version object, and that version's four
 * text parts, Major, Minor, Hotfix and Build. The wrapper's equality and hashing delegate wholly
 * to the version object. The version compares all four parts ordinally, ignoring case. Neither
 * type defines an ordering.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "IntelME")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class IntelManagementEngine : IEquatable<IntelManagementEngine>
    {
        /// <summary>
        /// Version may be null. ToString then prints empty parts through null-conditional access,
        /// Equals treats two null Versions as equal, and GetHashCode falls back to 0 unless
        /// IsNotNull reports a value.
        /// </summary>
        [XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public IntelManagementEngineVersion Version { get; set; }

        /// <inheritdoc />
        protected string DebuggerDisplay => $"IntelManagementEngine - {ToString()}";

        /// <inheritdoc />
        public override string ToString() =>
            $"Version Major: {Version?.Major}, Minor: {Version?.Minor}, Build: {Version?.Build}, Hotfix: {Version?.Hotfix}";

        /// <inheritdoc />
        public bool Equals(IntelManagementEngine other)
        {
            if (other is not null)
            {
                if (ReferenceEquals(this, other)) return true;

                // Static object.Equals matches two null Versions and rejects one null. Otherwise
                // it defers to IntelManagementEngineVersion.Equals(object), which also requires
                // the same runtime type.
                return Equals(Version, other.Version);
            }

            return false;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((IntelManagementEngine)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode() => Version.IsNotNull() ? Version.GetHashCode() : 0;

        public static bool operator ==(IntelManagementEngine left, IntelManagementEngine right) => Equals(left, right);

        public static bool operator !=(IntelManagementEngine left, IntelManagementEngine right) => !Equals(left, right);
    }

    /// <summary>
    /// All four parts are stored as text, so "08" and "8" are different values for equality and
    /// hashing.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Version")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class IntelManagementEngineVersion : IEquatable<IntelManagementEngineVersion>
    {
        [XmlElement(ElementName = "Major")]
        [JsonProperty("major")]
        [JsonPropertyName("major")]
        public string Major { get; set; }
        [XmlElement(ElementName = "Minor")]
        [JsonProperty("minor")]
        [JsonPropertyName("minor")]
        public string Minor { get; set; }
        [XmlElement(ElementName = "Hotfix")]
        [JsonProperty("hotfix")]
        [JsonPropertyName("hotfix")]
        public string Hotfix { get; set; }
        [XmlElement(ElementName = "Build")]
        [JsonProperty("build")]
        [JsonPropertyName("build")]
        public string Build { get; set; }

        /// <inheritdoc />
        protected string DebuggerDisplay => $"IntelManagementEngineVersion - {ToString()}";
        public bool Equals(IntelManagementEngineVersion other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Every part must match ordinally, ignoring case, and null matches only null. For
            // example, Major "A" equals "a", but a null Build differs from an empty Build.
            return String.Equals(Major, other.Major, StringComparison.OrdinalIgnoreCase) && String.Equals(Minor, other.Minor, StringComparison.OrdinalIgnoreCase) && String.Equals(Hotfix, other.Hotfix, StringComparison.OrdinalIgnoreCase) && String.Equals(Build, other.Build, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((IntelManagementEngineVersion)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            // Each part is added with the same case-insensitive comparer Equals uses, which keeps
            // hashes consistent with Equals. A null part contributes 0 instead of throwing.
            hashAssembler.Add(this.Major, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Minor, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Hotfix, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Build, StringComparer.OrdinalIgnoreCase);

            return hashAssembler.ToHashCode();
        }

        /// <summary>
        /// Two null operands compare equal. With one null operand the result is false, and
        /// otherwise Equals(object) decides.
        /// </summary>
        public static bool operator ==(IntelManagementEngineVersion left, IntelManagementEngineVersion right) => Equals(left, right);

        public static bool operator !=(IntelManagementEngineVersion left, IntelManagementEngineVersion right) => !Equals(left, right);

        /// <inheritdoc />
        public override string ToString()
        {
            // Only Major and Minor are tested. When IsNullOrEmpty holds for both, the fixed text
            // "Version: 0.0" is returned even if Hotfix or Build hold values.
            if (Major.IsNullOrEmpty() && Minor.IsNullOrEmpty()) return "Version: 0.0";
            return $"Major: {Major}, Minor: {Minor}, Hotfix: {Hotfix}, Build: {Build}";
        }
    }
}
