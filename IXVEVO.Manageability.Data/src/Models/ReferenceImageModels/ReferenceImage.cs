#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.Extensions;

#endregion

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Represents the root XML for a ReferenceImage XML file
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "ImagePal")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ReferenceImage : IEquatable<ReferenceImage>
    {
        /// <summary>
        /// The value to assign to <see cref="HpReference" />
        /// </summary>
        public const string HP_REFERENCE_YES = "Yes";

        /// <summary>
        /// The value to assign to <see cref="FromCapture" />
        /// </summary>
        public const string FROM_CAPTURE_YES = "1";

        // for fixing dates
        private string _dateCreated;
        /// <summary>
        /// Both date fields go through FixDate on every set, including during XML and JSON
        /// deserialization, so the stored text is always either a dashed date or an empty string.
        /// </summary>
        private string _dateLastModified;

        /// <summary>
        /// The full file path of the ReferenceImage
        /// </summary>		
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// The version of the ReferenceImage XML schema used to generate RDrop
        /// </summary>		
        [XmlElement(ElementName = "Version", Order = 1)]
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public int Version { get; set; }

        /// <summary>
        /// The version of ManageabilityTool used to generate RDrop
        /// </summary>		
        [XmlElement(ElementName = "ToolVersion", Order = 2)]
        [JsonProperty("toolVersion")]
        [JsonPropertyName("toolVersion")]
        public string ToolVersion { get; set; }

        /// <summary>
        /// Value indicating that RDrop is the IXVEVO Reference image for a platform, due soon or a new OS release. <see cref="HP_REFERENCE_YES"/>
        /// </summary>		
        [XmlElement(ElementName = "HPReference", Order = 3)]
        [JsonProperty("hpReference")]
        [JsonPropertyName("hpReference")]
        public string HpReference { get; set; }

        /// <summary>
        /// Value indicating if this ReferenceImage was generated from an ImagePal capture. Value is either '1' or '0'
        /// </summary>		
        [XmlElement(ElementName = "FromCapture", Order = 4)]
        [JsonProperty("fromCapture")]
        [JsonPropertyName("fromCapture")]
        public string FromCapture { get; set; }

        /// <summary>
        /// The date the ReferenceImage was created
        /// </summary>		
        [XmlElement(ElementName = "DateCreated", Order = 5)]
        [JsonProperty("dateCreated")]
        [JsonPropertyName("dateCreated")]
        public string DateCreated
        {
            get => _dateCreated;
            // The value is normalised on the way in; the getter returns the normalised form, not
            // the text that was assigned.
            set => _dateCreated = FixDate(value);
        }

        /// <summary>
        /// The date the ReferenceImage was last modified
        /// </summary>		
        [XmlElement(ElementName = "DateLastModified", Order = 6)]
        [JsonProperty("dateLastModified")]
        [JsonPropertyName("dateLastModified")]
        public string DateLastModified
        {
            get => _dateLastModified;
            set => _dateLastModified = FixDate(value);
        }

        /// <summary>
        /// The system's  information
        /// </summary>		
        [XmlElement(ElementName = "SystemInfo", Order = 7)]
        [JsonProperty("systemInfo")]
        [JsonPropertyName("systemInfo")]
        public SystemInfo SystemInfo { get; set; }

        /// <summary>
        /// The system's BIOS settings
        /// </summary>		
        [XmlArray(ElementName = "BIOSSettings", Order = 8)]
        [XmlArrayItem(ElementName = "BIOSSetting")]
        [JsonProperty("biosSettings")]
        [JsonPropertyName("biosSettings")]
        public List<BiosSetting> BiosSettings { get; set; }

        /// <summary>
        /// The system's Intel Management Engine information
        /// </summary>		
        [XmlElement(ElementName = "IntelME", Order = 9)]
        [JsonProperty("intelMe")]
        [JsonPropertyName("intelMe")]
        public IntelManagementEngine IntelMe { get; set; }

        /// <summary>
        /// The system's HDD/SDDs
        /// </summary>		
        [XmlArray(ElementName = "Disks", Order = 10)]
        [XmlArrayItem(ElementName = "Disk")]
        [JsonProperty("disks")]
        [JsonPropertyName("disks")]
        public List<Disk> Disks { get; set; }

        /// <summary>
        /// The system's firmware revisions
        /// </summary>		
        [XmlArray(ElementName = "Firmware", Order = 11)]
        [XmlArrayItem(ElementName = "Firmware")]
        [JsonProperty("firmware")]
        [JsonPropertyName("firmware")]
        public List<Firmware> Firmware { get; set; }

        /// <summary>
        /// The system's Trusted Platform Module information
        /// </summary>		
        [XmlElement(ElementName = "TPM", Order = 12)]
        [JsonProperty("tpm")]
        [JsonPropertyName("tpm")]
        public TrustedPlatformModule Tpm { get; set; }

        /// <summary>
        /// The system's encrypted volume information
        /// </summary>		
        [XmlElement(ElementName = "EncryptedVolumes", Order = 13)]
        [JsonProperty("encryptedVolumes")]
        [JsonPropertyName("encryptedVolumes")]
        public EncryptedVolume EncryptedVolumes { get; set; }

        /// <summary>
        /// Files and folders from the system
        /// </summary>		
        [XmlArray(ElementName = "Files", Order = 14)]
        [XmlArrayItem(ElementName = "Folder")]
        [JsonProperty("files")]
        [JsonPropertyName("files")]
        public List<Folder> Files { get; set; }

        /// <summary>
        /// Certificates from the system
        /// </summary>		
        [XmlArray(ElementName = "Certificates", Order = 15)]
        [XmlArrayItem(ElementName = "Location")]
        [JsonProperty("certificates")]
        [JsonPropertyName("certificates")]
        public List<Location> Certificates { get; set; }

        /// <summary>
        /// The system's PNP devices
        /// </summary>		
        [XmlArray(ElementName = "Devices", Order = 16)]
        [XmlArrayItem(ElementName = "Device")]
        [JsonProperty("devices")]
        [JsonPropertyName("devices")]
        public List<Device> Devices { get; set; }

        /// <summary>
        /// The system's list of running services
        /// </summary>		
        [XmlArray(ElementName = "Services", Order = 17)]
        [XmlArrayItem(ElementName = "Service")]
        [JsonProperty("services")]
        [JsonPropertyName("services")]
        public List<Service> Services { get; set; }

        [XmlArray(ElementName = "Solutions", Order = 18)]
        [XmlArrayItem(ElementName = "UpdateInfo")]
        [JsonProperty("solutions")]
        [JsonPropertyName("solutions")]
        public List<UpdateInfo> Solutions { get; set; }

        [XmlArray(ElementName = "Solutions-Superseded", Order = 19)]
        [XmlArrayItem(ElementName = "UpdateInfo")]
        [JsonProperty("solutionsSuperseded")]
        [JsonPropertyName("solutionsSuperseded")]
        public List<UpdateInfo> SolutionsSuperseded { get; set; }

        /// <summary>
        /// Errors logged for the reference image
        /// </summary>		
        [XmlArray(ElementName = "HPReferenceLogs", Order = 20)]
        [XmlArrayItem(ElementName = "Error")]
        [JsonProperty("hpReferenceLogs")]
        [JsonPropertyName("hpReferenceLogs")]
        public List<string> HpReferenceLogs { get; set; }

        protected string DebuggerDisplay => $"ReferenceImage - {this}";

        public override string ToString()
        {
            return
                $"SystemId: {SystemInfo?.System?.SystemId}, ProductName: {SystemInfo?.System?.ProductName}, OsVersion: {SystemInfo?.System?.OsVersion}, OsDisplayVersion: {SystemInfo?.System?.OsDisplayVersion}";
        }

        /// <summary>
        /// Compares the header fields and every section, case-insensitively for strings. FileName,
        /// DateCreated and DateLastModified are not part of this comparison, so two snapshots that
        /// differ only in file location or dates are equal.
        /// </summary>
        public bool Equals(ReferenceImage other) {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Every list is compared with SequenceEqual. Element order therefore matters, and the
            // same items in a different order make the images unequal. A null list or section
            // equals only a null one.
            return Version == other.Version
                   && string.Equals(ToolVersion, other.ToolVersion, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(HpReference, other.HpReference, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(FromCapture, other.FromCapture, StringComparison.OrdinalIgnoreCase)
                   && Equals(SystemInfo, other.SystemInfo)
                   && BiosSettings.ItemsEqual(other.BiosSettings)
                   && Equals(IntelMe, other.IntelMe)
                   && Disks.ItemsEqual(other.Disks)
                   && Firmware.ItemsEqual(other.Firmware)
                   && Equals(Tpm, other.Tpm)
                   && Equals(EncryptedVolumes, other.EncryptedVolumes)
                   && Files.ItemsEqual(other.Files)
                   && Certificates.ItemsEqual(other.Certificates)
                   && Devices.ItemsEqual(other.Devices)
                   && Services.ItemsEqual(other.Services)
                   && Solutions.ItemsEqual(other.Solutions)
                   && SolutionsSuperseded.ItemsEqual(other.SolutionsSuperseded)
                   && HpReferenceLogs.ItemsEqual(other.HpReferenceLogs);
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            // The exact runtime type must match, so an instance of a derived type never equals a
            // base ReferenceImage, even with identical data.
            return obj.GetType() == GetType() && Equals((ReferenceImage) obj);
        }

        /// <summary>
        /// String parts are added with the same case-insensitive comparer that Equals uses, so
        /// strings that differ only in case give the same contribution. Null strings are replaced
        /// by an empty string before hashing.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = default(HashCode);
            hashCode.Add(Version);
            hashCode.Add(ToolVersion ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(HpReference ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(FromCapture ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            // Sections are added by their own hash codes, and the List members by their counts.
            hashCode.Add(SystemInfo);
            hashCode.Add(BiosSettings?.Count);
            hashCode.Add(IntelMe);
            hashCode.Add(Disks?.Count);
            hashCode.Add(Firmware?.Count);
            hashCode.Add(Tpm);
            hashCode.Add(EncryptedVolumes);
            hashCode.Add(Files?.Count);
            hashCode.Add(Certificates?.Count);
            hashCode.Add(Devices?.Count);
            hashCode.Add(Services?.Count);
            hashCode.Add(Solutions?.Count);
            hashCode.Add(SolutionsSuperseded?.Count);
            hashCode.Add(HpReferenceLogs?.Count);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Determines if <see cref="FromCapture"/> is <see cref="FROM_CAPTURE_YES"/>
        /// </summary>
        /// <returns></returns>
        public bool IsFromCapture() => FromCapture == FROM_CAPTURE_YES;

        /// <summary>
        /// Returns <code>true</code> if <see cref="HpReference"/> is <see cref="HP_REFERENCE_YES"/>
        /// </summary>
        /// <returns></returns>
        public bool IsHpReference() => HpReference == HP_REFERENCE_YES;

        /// <summary>
        /// Static object.Equals handles null on either side before calling the virtual Equals. Two
        /// nulls compare equal, and null against an instance compares unequal.
        /// </summary>
        public static bool operator ==(ReferenceImage left, ReferenceImage right) => Equals(left, right);

        public static bool operator !=(ReferenceImage left, ReferenceImage right) => !Equals(left, right);

        /// <summary>
        /// XmlSerializer and Newtonsoft.Json recognise the ShouldSerialize pattern. A null or empty
        /// Solutions list is omitted from their output instead of written as an empty element.
        /// System.Text.Json does not use this method.
        /// </summary>
        public bool ShouldSerializeSolutions()
        {
            return Solutions?.Any() ?? false;
        }

        /// <summary>
        /// Same rule as ShouldSerializeSolutions for the superseded list: a null or empty list is
        /// left out of the output.
        /// </summary>
        public bool ShouldSerializeSolutionsSuperseded()
        {
            return SolutionsSuperseded?.Any() ?? false;
        }

        /// <summary>
        /// Turns an eight-character compact date into dashed form, for example "12345678" becomes
        /// "1234-56-78". A value already in dashed form is kept, so a saved image reads back with
        /// its dates; null or input of any other length yields an empty string. The characters are
        /// not checked to be digits.
        /// </summary>
        private string FixDate(string date)
        {
            string returnValue = string.Empty;
            if (date?.Length == 8) {
                returnValue = date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2);
            }
            else if (date?.Length == 10 && date[4] == '-' && date[7] == '-') {
                returnValue = date;
            }
            return returnValue;
        }
    }
}
