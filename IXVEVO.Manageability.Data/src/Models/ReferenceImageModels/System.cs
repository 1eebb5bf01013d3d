/*
 * Holds the hardware, firmware and operating-system description of one machine in reference-image
 * data, with JSON keys and XML element names fixed by attributes. Equals compares every property
 * except Solutions: strings ignoring case, and OsVersion through its own Equals. GetHashCode feeds
 * the same properties through matching comparisons, so equal objects hash alike. Unlike the other
 * reference-image models, it has no ordering. ShouldSerializeSolutions keeps Solutions out of
 * Newtonsoft.Json and XML output when the list is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Inside this namespace the simple name System now means this class, so code here that needs
    /// the System namespace must write global::System. The using directives sit outside the
    /// namespace and are not affected.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "System")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class System : IEquatable<System>
    {
        /// <summary>
        /// Like every string property here, it is compared with OrdinalIgnoreCase, so "PC-01" and
        /// "pc-01" count as the same computer name.
        /// </summary>
        [JsonProperty("computerName")]
        [JsonPropertyName("computerName")]
        [XmlElement(ElementName = "ComputerName")]
        public string ComputerName { get; set; }

        [JsonProperty("productName")]
        [JsonPropertyName("productName")]
        [XmlElement(ElementName = "ProductName")]
        public string ProductName { get; set; }

        /// <summary>
        /// The XML element is SystemID while the JSON key is systemId. Renaming the property
        /// changes neither of them, but editing either attribute changes the stored format.
        /// </summary>
        [JsonProperty("systemId")]
        [JsonPropertyName("systemId")]
        [XmlElement(ElementName = "SystemID")]
        public string SystemId { get; set; }

        [JsonProperty("serialNumber")]
        [JsonPropertyName("serialNumber")]
        [XmlElement(ElementName = "SerialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("systemFamily")]
        [JsonPropertyName("systemFamily")]
        [XmlElement(ElementName = "SystemFamily")]
        public string SystemFamily { get; set; }

        [JsonProperty("skuNumber")]
        [JsonPropertyName("skuNumber")]
        [XmlElement(ElementName = "SKUNumber")]
        public string SkuNumber { get; set; }

        [JsonProperty("Ml")]
        [JsonPropertyName("Ml")]
        [XmlElement(ElementName = "ML")]
        public string Ml { get; set; }

        [JsonProperty("biosVersion2")]
        [JsonPropertyName("biosVersion2")]
        [XmlElement(ElementName = "BiosVersion2")]
        public string BiosVersion2 { get; set; }

        [JsonProperty("biosVersion")]
        [JsonPropertyName("biosVersion")]
        [XmlElement(ElementName = "BiosVersion")]
        public string BiosVersion { get; set; }

        [JsonProperty("biosDate")]
        [JsonPropertyName("biosDate")]
        [XmlElement(ElementName = "BiosDate")]
        public string BiosDate { get; set; }

        /// <summary>
        /// Stored as text, so equality is a text match and "8192" and "8 192" differ.
        /// </summary>
        [JsonProperty("totalMemory")]
        [JsonPropertyName("totalMemory")]
        [XmlElement(ElementName = "TotalMemory")]
        public string TotalMemory { get; set; }

        [JsonProperty("osDescription")]
        [JsonPropertyName("osDescription")]
        [XmlElement(ElementName = "OSDescription")]
        public string OsDescription { get; set; }

        /// <summary>
        /// Unlike the other properties this is a SerializableVersion, so Equals and GetHashCode use
        /// the type's own equality rather than case-insensitive text.
        /// </summary>
        [JsonProperty("osVersion")]
        [JsonPropertyName("osVersion")]
        [XmlElement(ElementName = "OSVersion")]
        public SerializableVersion OsVersion { get; set; }

        [JsonProperty("osBuildNumber")]
        [JsonPropertyName("osBuildNumber")]
        [XmlElement(ElementName = "OSBuildNumber")]
        public string OsBuildNumber { get; set; }

        [JsonProperty("osArchitecture")]
        [JsonPropertyName("osArchitecture")]
        [XmlElement(ElementName = "OSArchitecture")]
        public string OsArchitecture { get; set; }

        [JsonProperty("servicePack")]
        [JsonPropertyName("servicePack")]
        [XmlElement(ElementName = "ServicePack")]
        public string ServicePack { get; set; }

        [JsonProperty("editionId")]
        [JsonPropertyName("editionId")]
        [XmlElement(ElementName = "EditionId")]
        public string EditionId { get; set; }

        [JsonProperty("releaseId")]
        [JsonPropertyName("releaseId")]
        [XmlElement(ElementName = "ReleaseId")]
        public string ReleaseId { get; set; }

        [JsonProperty("osBranch")]
        [JsonPropertyName("osBranch")]
        [XmlElement(ElementName = "OSBranch")]
        public string OsBranch { get; set; }

        /// <summary>
        /// The property is OsDisplayVersion, but JSON and XML both call it DisplayVersion.
        /// </summary>
        [JsonProperty("displayVersion")]
        [JsonPropertyName("displayVersion")]
        [XmlElement(ElementName = "DisplayVersion")]
        public string OsDisplayVersion { get; set; }

        [JsonProperty("userUiLanguage")]
        [JsonPropertyName("userUiLanguage")]
        [XmlElement(ElementName = "UserUILanguage")]
        public string UserUiLanguage { get; set; }

        /// <summary>
        /// Uefi and ConnectedStandby are strings, so "True" and "true" are equal under Equals
        /// because the comparison ignores case.
        /// </summary>
        [JsonProperty("uefi")]
        [JsonPropertyName("uefi")]
        [XmlElement(ElementName = "UEFI")]
        public string Uefi { get; set; }

        [JsonProperty("connectedStandby")]
        [JsonPropertyName("connectedStandby")]
        [XmlElement(ElementName = "ConnectedStandby")]
        public string ConnectedStandby { get; set; }

        [JsonProperty("fbyte")]
        [JsonPropertyName("fbyte")]
        [XmlElement(ElementName = "FBYTE")]
        public string Fbyte { get; set; }

        [JsonProperty("buildId")]
        [JsonPropertyName("buildId")]
        [XmlElement(ElementName = "BuildId")]
        public string BuildId { get; set; }

        [JsonProperty("features")]
        [JsonPropertyName("features")]
        [XmlElement(ElementName = "Features")]
        public string Features { get; set; }

        /// <summary>
        /// In XML this is a Solutions wrapper with one UpdateInfo element per BiosUpdateInfo. It is
        /// not part of Equals or GetHashCode, so systems that differ only in solutions are equal.
        /// </summary>
        [JsonProperty("solutions")]
        [JsonPropertyName("solutions")]
        [XmlArray(ElementName = "Solutions")]
        [XmlArrayItem(ElementName = "UpdateInfo")]
        public List<BiosUpdateInfo> Solutions { get; set; }

        protected string DebuggerDisplay => $"System - {ToString()}";

        public bool Equals(System other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The checks run in order and && stops at the first mismatch. For example,
            // SerialNumber "ABC" against "abc" still matches, but any other differing character
            // returns false. GetHashCode may only use properties compared here, with the same case
            // rule, or objects that are equal under Equals could hash differently.
            return string.Equals(ComputerName, other.ComputerName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ProductName, other.ProductName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SystemId, other.SystemId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SystemFamily, other.SystemFamily, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SkuNumber, other.SkuNumber, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Ml, other.Ml, StringComparison.OrdinalIgnoreCase)
                && string.Equals(BiosVersion2, other.BiosVersion2, StringComparison.OrdinalIgnoreCase)
                && string.Equals(BiosVersion, other.BiosVersion, StringComparison.OrdinalIgnoreCase)
                && string.Equals(BiosDate, other.BiosDate, StringComparison.OrdinalIgnoreCase)
                && string.Equals(TotalMemory, other.TotalMemory, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsDescription, other.OsDescription, StringComparison.OrdinalIgnoreCase)
                && Equals(OsVersion, other.OsVersion)
                && string.Equals(OsBuildNumber, other.OsBuildNumber, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsArchitecture, other.OsArchitecture, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ServicePack, other.ServicePack, StringComparison.OrdinalIgnoreCase)
                && string.Equals(EditionId, other.EditionId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ReleaseId, other.ReleaseId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsBranch, other.OsBranch, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsDisplayVersion, other.OsDisplayVersion, StringComparison.OrdinalIgnoreCase)
                && string.Equals(UserUiLanguage, other.UserUiLanguage, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Uefi, other.Uefi, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ConnectedStandby, other.ConnectedStandby, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Fbyte, other.Fbyte, StringComparison.OrdinalIgnoreCase)
                && string.Equals(BuildId, other.BuildId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Features, other.Features, StringComparison.OrdinalIgnoreCase);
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
            // The exact runtime type must match, so a derived instance never equals a plain
            // System.
            return obj.GetType() == GetType() && Equals((System)obj);
        }

        public override int GetHashCode()
        {
            var hashTool = new HashCode();
            // Null strings become "" before hashing, so null and "" share a hash while Equals
            // still tells them apart. That is allowed, because equal objects still get equal
            // hashes.
            hashTool.Add(ComputerName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(ProductName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(SystemId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(SerialNumber ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(SystemFamily ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(SkuNumber ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Ml ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(BiosVersion2 ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(BiosVersion ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(BiosDate ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(TotalMemory ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(OsDescription ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            // A null OsVersion is hashed as the SerializableVersion converted from an empty
            // string, matching how null strings are handled above.
            hashTool.Add(OsVersion ?? (SerializableVersion)string.Empty);
            hashTool.Add(OsBuildNumber ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(OsArchitecture ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(ServicePack ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(EditionId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(ReleaseId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(OsBranch ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(OsDisplayVersion ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(UserUiLanguage ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Uefi ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(ConnectedStandby ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Fbyte ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(BuildId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashTool.Add(Features ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            return hashTool.ToHashCode();
        }

        /// <summary>
        /// Static object.Equals gives true for two nulls and false for one null, then defers to the
        /// overridden Equals(object).
        /// </summary>
        public static bool operator ==(System left, System right) => Equals(left, right);

        public static bool operator !=(System left, System right) => !Equals(left, right);

        /// <summary>
        /// Newtonsoft.Json and XmlSerializer both look for a public method named ShouldSerialize
        /// plus the property name. Returning false here leaves Solutions out when it is null or has
        /// no items, so an empty list writes nothing rather than an empty array or element.
        /// System.Text.Json does not use this convention.
        /// </summary>
        public bool ShouldSerializeSolutions()
        {
            if (Solutions == null)
            {
                return false;
            }

            return Solutions.Any();
        }

        /// <summary>
        /// Shows only the identifying values, and this text is also what DebuggerDisplay prints
        /// after "System - ".
        /// </summary>
        public override string ToString() => $"SystemId: {SystemId}, OsDisplayVersion: {OsDisplayVersion}, OsVersion: {OsVersion}, OsBuildNumber: {OsBuildNumber}";

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, so keep this one if other
        /// constructors are added.
        /// </summary>
        public System()
        {
        }
    }
}
