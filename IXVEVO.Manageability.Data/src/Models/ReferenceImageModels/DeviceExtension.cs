/*
 * Holds one extension driver entry that serializes to JSON, through both Newtonsoft and
 * System.Text.Json attributes, and to XML. The == and != operators go through the static
 * object.Equals, which settles null and same-reference cases before calling the Equals(object)
 * override. That override checks the exact runtime type, then the typed Equals compares all eight
 * properties. GetHashCode combines the same eight properties with matching comparers. Ordering
 * looks only at the inner id of DeviceId, so sort order and equality do not agree.
 */
#nullable enable

using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using IXVEVO.Manageability.Data.ComplexDataClasses;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Reference image record for one extension driver attached to a device.
    /// </summary>
    [Serializable]
    [XmlRoot("Extension")] 
    [global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class DeviceExtension : IEquatable<DeviceExtension>, IComparable<DeviceExtension>, IComparable
    {
        [JsonProperty("friendlyName")]
        [global::System.Text.Json.Serialization.JsonPropertyName("friendlyName")]
        [XmlElement("FriendlyName")]
        public string? FriendlyName {get;set;}
        
        /// <summary>
        /// Only the inner DeviceId string of this object takes part in ordering, while the whole
        /// object takes part in equality and hashing.
        /// </summary>
        [JsonProperty("deviceId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        [XmlElement("DeviceId")]
        public DeviceIdentifier? DeviceId {get;set;}
        
        [JsonProperty("extensionId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("extensionId")]
        [XmlElement("ExtensionId")]
        public string? ExtensionId {get;set;}
        
        [JsonProperty("catalogFile")]
        [global::System.Text.Json.Serialization.JsonPropertyName("catalogFile")]
        [XmlElement("CatalogFile")]
        public string? CatalogFile {get;set;}
        
        [JsonProperty("driverVersion")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driverVersion")]
        [XmlElement("DriverVersion")]
        public SerializableVersion? DriverVersion {get;set;}
        
        /// <summary>
        /// DriverDate stays a string, so Equals and the hash treat it as case-insensitive text and
        /// not as a date value.
        /// </summary>
        [JsonProperty("driverDate")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driverDate")]
        [XmlElement("DriverDate")]
        public string? DriverDate {get;set;}
        
        [JsonProperty("driverProvider")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driverProvider")]
        [XmlElement("DriverProvider")]
        public string? DriverProvider {get;set;}
        
        [JsonProperty("extensionInfo")]
        [global::System.Text.Json.Serialization.JsonPropertyName("extensionInfo")]
        [XmlElement("ExtensionInfo")]
        public string? ExtensionInfo {get;set;}
                
        /// <summary>
        /// Properties are checked in declaration order, and the &amp;&amp; chain stops at the first
        /// one that differs.
        /// </summary>
        public bool Equals(DeviceExtension? other)
        {
            if (other is null)
            {
                return false;
            }

            // When both sides are the same instance, this shortcut skips every property
            // comparison.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings compare case-insensitively, while DeviceId and DriverVersion use their own
            // Equals; a null DeviceId or DriverVersion matches only a null one.
            return string.Equals(FriendlyName, other.FriendlyName, StringComparison.OrdinalIgnoreCase)
                   && Equals(DeviceId, other.DeviceId)
                   && string.Equals(ExtensionId, other.ExtensionId, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(CatalogFile, other.CatalogFile, StringComparison.OrdinalIgnoreCase)
                   && Equals(DriverVersion, other.DriverVersion)
                   && string.Equals(DriverDate, other.DriverDate, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(DriverProvider, other.DriverProvider, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(ExtensionInfo, other.ExtensionInfo, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Equals override
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The GetType check makes this override return false for a subclass instance, which
            // the typed Equals would still compare by fields. The cast cannot fail because the
            // types were just matched.
            return obj.GetType() == GetType() && Equals((DeviceExtension) obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            // DeviceId and DriverVersion are hashed with their own GetHashCode, so those types
            // must hash consistently with their Equals for this to stay in step with Equals.
            var hashCode = new HashCode();
            // Each string is added with OrdinalIgnoreCase, so "Provider" and "PROVIDER", which
            // Equals treats as the same, add the same value.
            hashCode.Add(FriendlyName, StringComparer.OrdinalIgnoreCase);
            // A null DeviceId or DriverVersion adds zero, which fits Equals, where null matches
            // only null.
            hashCode.Add(DeviceId);
            hashCode.Add(ExtensionId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(CatalogFile, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DriverVersion);
            hashCode.Add(DriverDate, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DriverProvider, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ExtensionInfo, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// == override
        /// </summary>
        public static bool operator == (DeviceExtension? left, DeviceExtension? right) => Equals(left, right);

        /// <summary>
        /// != override
        /// </summary>
        public static bool operator != (DeviceExtension? left, DeviceExtension? right) => !Equals(left, right);

        /// <summary>
        /// An instance always sorts after null. Between two instances, one whose DeviceId or inner
        /// id is null sorts before one that has an id, because string.Compare ranks a null string
        /// first.
        /// </summary>
        public int CompareTo(DeviceExtension? other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other is null)
            {
                return 1;
            }

            // Orders only by the inner device id, so two extensions for the same device compare as
            // 0 while Equals can still return false; sorting keeps no defined order among them.
            return string.Compare(DeviceId?.DeviceId, other.DeviceId?.DeviceId, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This is the non-generic entry for untyped sorting. After its checks it defers to the
        /// typed CompareTo, so both overloads give the same order.
        /// </summary>
        public int CompareTo(object? obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            // Any non-DeviceExtension argument throws instead of returning an order.
            if (!(obj is DeviceExtension other))
            {
                throw new ArgumentException($"Object must be of type {nameof(DeviceExtension)}");
            }

            return CompareTo(other);
        }
        /// <summary>
        /// The class attribute names this property for the debugger view, and it reuses ToString,
        /// so the debugger shows only DeviceId, DriverVersion and FriendlyName.
        /// </summary>
        protected string DebuggerDisplay => $"DeviceExtension - {this}";

        /// <summary>
        /// DeviceId and DriverVersion appear through their own ToString, and a null property shows
        /// as empty text.
        /// </summary>
        public override string ToString() => $"DeviceId: {DeviceId}, DriverVersion: {DriverVersion}, FriendlyName: {FriendlyName}";
    }
}
