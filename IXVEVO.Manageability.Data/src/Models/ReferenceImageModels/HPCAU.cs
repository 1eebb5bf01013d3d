/*
 * Data model classes describing a system snapshot that serialize to XML through XmlSerializer
 * attributes and to JSON under both Newtonsoft.Json and System.Text.Json with matching names.
 * SystemInfo is the root aggregate of system, security product, secure boot, software, update and
 * framework data, while TrustedPlatformModule wraps a single TpmStatus. Each class implements
 * value equality the same way: the typed Equals compares fields, Equals(object) checks the exact
 * runtime type before delegating, GetHashCode mixes the same fields, and the == and != operators
 * route through static object.Equals so null operands are settled first. ToString supplies the
 * text shown by DebuggerDisplay.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "SystemInfo")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SystemInfo : IEquatable<SystemInfo>
    {
        [XmlElement(ElementName = "System")]
        [JsonProperty("system")]
        [JsonPropertyName("system")]
        public System System { get; set; }
        
        /// <summary>
        /// The three security lists each get a distinct wrapper element but all use Product as the
        /// item element, so in XML only the wrapper name tells an anti-virus entry from an
        /// anti-spyware or firewall entry.
        /// </summary>
        [XmlArray(ElementName = "AntiVirus")]
        [XmlArrayItem(ElementName = "Product")]
        [JsonProperty("antiVirus")]
        [JsonPropertyName("antiVirus")]
        public List<AntiVirus> AntiVirus { get; set; }
        
        [XmlArray(ElementName = "AntiSpyware")]
        [XmlArrayItem(ElementName = "Product")]
        [JsonProperty("antiSpyware")]
        [JsonPropertyName("antiSpyware")]
        public List<AntiSpyware> AntiSpyware { get; set; }
        
        [XmlArray(ElementName = "Firewall")]
        [XmlArrayItem(ElementName = "Product")]
        [JsonProperty("firewall")]
        [JsonPropertyName("firewall")]
        public List<Firewall> Firewall { get; set; }
        
        [XmlElement(ElementName = "SecureBoot")]
        [JsonProperty("secureBoot")]
        [JsonPropertyName("secureBoot")]
        public SecureBoot SecureBoot { get; set; }
        
        [XmlArray(ElementName = "SoftwareInstalled")]
        [XmlArrayItem(ElementName = "Software")]
        [JsonProperty("softwareInstalled")]
        [JsonPropertyName("softwareInstalled")]
        public List<Software> SoftwareInstalled { get; set; }

        /// <summary>
        /// Unlike its neighbours this is a single object rather than a list, so Equals and
        /// GetHashCode treat it like System and SecureBoot instead of going through ItemsEqual and
        /// ItemsHash.
        /// </summary>
        [XmlElement(ElementName = "UWPApps")]
        [JsonProperty("uwpApps")]
        [JsonPropertyName("uwpApps")]
        public UwpApplications UwpApp { get; set; }
        
        [XmlArray(ElementName = "QFEs")]
        [XmlArrayItem(ElementName = "QFE")]
        [JsonProperty("qfes")]
        [JsonPropertyName("qfes")]
        public List<QuickFixEngineering> Qfe { get; set; }
        
        [XmlArray(ElementName = "DotNetFramework")]
        [XmlArrayItem(ElementName = "Framework")]
        [JsonProperty("dotNetFramework")]
        [JsonPropertyName("dotNetFramework")]
        public List<Framework> DotNetFramework { get; set; }
        
        /// <summary>
        /// Concatenating this calls ToString, and the nq format in the class attribute shows the
        /// result without surrounding quotes.
        /// </summary>
        protected string DebuggerDisplay => "SystemInfo - " + this;

        public override string ToString()
        {
            // Null-conditional access keeps this from throwing when System is unset; the four
            // values then print empty, as in "SystemId: , OsDisplayVersion: , OsVersion: ,
            // ReleaseId: ".
            return $"SystemId: {System?.SystemId}, OsDisplayVersion: {System?.OsDisplayVersion}, OsVersion: {System?.OsVersion}, ReleaseId: {System?.ReleaseId}";
        }

        #region Equals Overrides

        public bool Equals(SystemInfo other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Single objects compare through EqualityComparer.Default, which accepts null on
            // either side and otherwise uses their own Equals; lists go through ItemsEqual. The &&
            // chain stops at the first member that differs.
            return EqualityComparer<System>.Default.Equals(System, other.System)
                   && AntiVirus.ItemsEqual(other.AntiVirus)
                   && AntiSpyware.ItemsEqual(other.AntiSpyware)
                   && Firewall.ItemsEqual(other.Firewall)
                   && EqualityComparer<SecureBoot>.Default.Equals(SecureBoot, other.SecureBoot)
                   && SoftwareInstalled.ItemsEqual(other.SoftwareInstalled)
                   && EqualityComparer<UwpApplications>.Default.Equals(UwpApp, other.UwpApp)
                   && Qfe.ItemsEqual(other.Qfe)
                   && DotNetFramework.ItemsEqual(other.DotNetFramework);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // An exact type match rather than an is test means a subclass instance never equals a
            // plain SystemInfo, which keeps Equals symmetric in both directions.
            return obj.GetType() == GetType() && Equals((SystemInfo) obj);
        }

        public override int GetHashCode()
        {
            // Mixes the same nine members that Equals compares, with each list reduced by
            // ItemsHash; a member added to one method must be added to the other so that equal
            // objects keep producing equal hashes.
            var hashCode = new HashCode();
            hashCode.Add(System);
            hashCode.Add(AntiVirus.ItemsHash());
            hashCode.Add(AntiSpyware.ItemsHash());
            hashCode.Add(Firewall.ItemsHash());
            hashCode.Add(SecureBoot);
            hashCode.Add(SoftwareInstalled.ItemsHash());
            hashCode.Add(UwpApp);
            hashCode.Add(Qfe.ItemsHash());
            hashCode.Add(DotNetFramework.ItemsHash());
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Static object.Equals returns true for two nulls and false for one null, and otherwise
        /// calls the Equals(object) override, so callers may compare null references with these
        /// operators.
        /// </summary>
        public static bool operator ==(SystemInfo left, SystemInfo right) => Equals(left, right);

        public static bool operator !=(SystemInfo left, SystemInfo right) => !Equals(left, right);
        #endregion
    }

    /// <summary>
    /// TPM state read as text: the activation, enablement and ownership flags are strings rather
    /// than bool, so comparing them is a matter of text rather than truth value.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Status")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class TpmStatus : IEquatable<TpmStatus>
    {
        [XmlElement(ElementName = "IsActivated")]
        [JsonProperty("isActivated")]
        [JsonPropertyName("isActivated")]
        public string IsActivated { get; set; }

        [XmlElement(ElementName = "IsEnabled")]
        [JsonProperty("isEnabled")]
        [JsonPropertyName("isEnabled")]
        public string IsEnabled { get; set; }

        [XmlElement(ElementName = "IsOwned")]
        [JsonProperty("isOwned")]
        [JsonPropertyName("isOwned")]
        public string IsOwned { get; set; }

        [XmlElement(ElementName = "SpecVersion")]
        [JsonProperty("specVersion")]
        [JsonPropertyName("specVersion")]
        public string SpecVersion { get; set; }

        /// <summary>
        /// ManufacturerVersion and FirmwareVersion are SerializableVersion objects and compare
        /// through that type's own equality, not through the case-insensitive text rule used for
        /// the string fields.
        /// </summary>
        [XmlElement(ElementName = "ManufacturerVersion")]
        [JsonProperty("manufacturerVersion")]
        [JsonPropertyName("manufacturerVersion")]
        public SerializableVersion ManufacturerVersion { get; set; }

        [XmlElement(ElementName = "ManufacturerVersionInfo")]
        [JsonProperty("manufacturerVersionInfo")]
        [JsonPropertyName("manufacturerVersionInfo")]
        public string ManufacturerVersionInfo { get; set; }

        [XmlElement(ElementName = "ManufacturerId")]
        [JsonProperty("manufacturerId")]
        [JsonPropertyName("manufacturerId")]
        public string ManufacturerId { get; set; }

        [XmlElement(ElementName = "PhysicalPresenceVersionInfo")]
        [JsonProperty("physicalPresenceVersionInfo")]
        [JsonPropertyName("physicalPresenceVersionInfo")]
        public string PhysicalPresenceVersionInfo { get; set; }

        [XmlElement(ElementName = "FirmwareVersion")]
        [JsonProperty("firmwareVersion")]
        [JsonPropertyName("firmwareVersion")]
        public SerializableVersion FirmwareVersion { get; set; }

        protected string DebuggerDisplay => "TpmStatus - " + this;

        public override string ToString()
        {
            // Only two of the nine fields appear here, so two instances with the same text can
            // still differ under Equals.
            return $"ManufacturerId: {ManufacturerId}, ManufacturerVersion: {ManufacturerVersion}";
        }

        #region Equals Overrides

        public bool Equals(TpmStatus other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // String fields compare ordinal and case-insensitive, so IsEnabled "True" equals
            // "TRUE"; two null strings compare equal, while a null and a non-null string do not.
            return string.Equals(IsActivated, other.IsActivated, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(IsEnabled, other.IsEnabled, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(IsOwned, other.IsOwned, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(SpecVersion, other.SpecVersion, StringComparison.OrdinalIgnoreCase)
                   && EqualityComparer<SerializableVersion>.Default.Equals(ManufacturerVersion, other.ManufacturerVersion)
                   && string.Equals(ManufacturerVersionInfo, other.ManufacturerVersionInfo, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(ManufacturerId, other.ManufacturerId, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(PhysicalPresenceVersionInfo, other.PhysicalPresenceVersionInfo, StringComparison.OrdinalIgnoreCase)
                   && EqualityComparer<SerializableVersion>.Default.Equals(FirmwareVersion, other.FirmwareVersion);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Same exact-type rule as SystemInfo, so a derived status object never equals a base
            // one.
            return obj.GetType() == GetType() && Equals((TpmStatus)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // Hashing with StringComparer.OrdinalIgnoreCase keeps GetHashCode consistent with
            // Equals: "True" and "TRUE" give the same hash, which the default case-sensitive
            // string hash would not.
            hashCode.Add(IsActivated, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(IsEnabled, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(IsOwned, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SpecVersion, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ManufacturerVersion);
            hashCode.Add(ManufacturerVersionInfo, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ManufacturerId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(PhysicalPresenceVersionInfo, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(FirmwareVersion);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(TpmStatus left, TpmStatus right) => Equals(left, right);

        public static bool operator !=(TpmStatus left, TpmStatus right) => !Equals(left, right);
        #endregion
    }

    [Serializable]
    [XmlRoot(ElementName = "TPM")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class TrustedPlatformModule : IEquatable<TrustedPlatformModule>
    {
        [XmlElement(ElementName = "Status")]
        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public TpmStatus Status { get; set; }

        protected string DebuggerDisplay => "TrustedPlatformModule - " + this;

        public override string ToString()
        {
            return "ManufacturerId: " + Status?.ManufacturerId;
        }

        #region Equals Overrides

        public bool Equals(TrustedPlatformModule other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // The two-argument call resolves to static object.Equals, so two null statuses are
            // equal and a single null is not before TpmStatus equality is reached.
            return Equals(Status, other.Status);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == GetType() && Equals((TrustedPlatformModule)obj);
        }

        /// <summary>
        /// Status != default goes through TpmStatus's != operator, so an unset Status hashes to 0
        /// and two modules with no status get equal hashes, as Equals requires.
        /// </summary>
        public override int GetHashCode() => Status != default ? Status.GetHashCode() : 0;

        /// <summary>
        /// Routing through static object.Equals lets either operand be null without a separate
        /// check.
        /// </summary>
        public static bool operator ==(TrustedPlatformModule left, TrustedPlatformModule right) => Equals(left, right);

        public static bool operator !=(TrustedPlatformModule left, TrustedPlatformModule right) => !Equals(left, right);

        #endregion
    }
}
