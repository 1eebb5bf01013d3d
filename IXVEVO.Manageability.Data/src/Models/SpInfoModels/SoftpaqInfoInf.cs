/*
 * Describes one driver INF within a Softpaq. It holds descriptive strings for the file and driver,
 * and lists of catalog files, devices and unsupported OSes read from repeated child elements. It
 * also has an optional numeric Flags value and two more strings. Equality covers seven strings:
 * InternalInf, FilePath, Class, ClassGuid, Provider, DriverDate and DriverVersion, compared
 * ordinally ignoring case. The three lists, Flags, IfExistDeviceIds and DefaultOsFolder are left
 * out. The hash mixes the same seven strings, so records equal under Equals get equal hashes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("Inf")]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoInf : IEquatable<SoftpaqInfoInf>
    {
        [XmlElement("InternalINF")]
        [JsonProperty("internalInf")]
        public string InternalInf { get; set; }
        [XmlElement("FilePath")]
        [JsonProperty("filePath")]
        public string FilePath { get; set; }
        [XmlElement("Class")]
        [JsonProperty("class")]
        public string Class { get; set; }
        /// <summary>
        /// Kept as text, so the same GUID written with and without braces compares unequal.
        /// </summary>
        [XmlElement("ClassGUID")]
        [JsonProperty("classGuid")]
        public string ClassGuid { get; set; }
        [XmlElement("Provider")]
        [JsonProperty("provider")]
        public string Provider { get; set; }
        /// <summary>
        /// Kept as raw text and compared as a string ignoring case, not as a date, so two spellings
        /// of the same date are unequal.
        /// </summary>
        [XmlElement("DriverDate")]
        [JsonProperty("driverDate")]
        public string DriverDate { get; set; }
        [XmlElement("DriverVersion")]
        [JsonProperty("driverVersion")]
        public string DriverVersion { get; set; }
        [XmlElement("CatFile")]
        [JsonProperty("catFile")]
        public List<SoftpaqInfoCatFile> CatFiles { get; set; }
        [XmlElement("Device")]
        [JsonProperty("device")]
        public List<SoftpaqInfoDevice> Devices { get; set; }
        /// <summary>
        /// Reuses the OS entry type. Its element name comes from here, "UnsupportedOS", not from
        /// the OS type itself.
        /// </summary>
        [XmlElement("UnsupportedOS")]
        [JsonProperty("unsupportedOs")]
        public List<SoftpaqInfoOs> UnsupportedOses { get; set; }
        /// <summary>
        /// Nullable, so a missing Flags element leaves null rather than 0.
        /// </summary>
        [XmlElement("Flags")]
        [JsonProperty("flags")]
        public int? Flags { get; set; }
        [XmlElement("IfExistDeviceIds")]
        [JsonProperty("ifExistDeviceIds")]
        public string IfExistDeviceIds { get; set; }
        [XmlElement("DefaultOSFolder")]
        [JsonProperty("defaultOsFolder")]
        public string DefaultOsFolder { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoInf)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            // Gives only the counts of Devices and UnsupportedOses, and a null list prints as
            // empty text. CatFiles and the path fields do not appear.
            return $"{nameof(Class)}: {Class}, {nameof(DriverVersion)}: {DriverVersion}, {nameof(Provider)}: {Provider}, {nameof(Devices)}: {Devices?.Count}, {nameof(UnsupportedOses)}: {UnsupportedOses?.Count}";
        }

        #region Equality Members
        public bool Equals(SoftpaqInfoInf other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Short-circuits at the first field whose text differs. A null field equals only
            // another null.
            return   string.Equals(InternalInf, other.InternalInf, StringComparison.OrdinalIgnoreCase)
                &&   string.Equals(FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase)
                &&   string.Equals(Class, other.Class, StringComparison.OrdinalIgnoreCase)
                &&   string.Equals(ClassGuid, other.ClassGuid, StringComparison.OrdinalIgnoreCase)
                &&   string.Equals(Provider, other.Provider, StringComparison.OrdinalIgnoreCase)
                &&   string.Equals(DriverDate, other.DriverDate, StringComparison.OrdinalIgnoreCase)
                &&   string.Equals(DriverVersion, other.DriverVersion, StringComparison.OrdinalIgnoreCase);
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SoftpaqInfoInf) obj);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(InternalInf, StringComparer.OrdinalIgnoreCase);
            // A null FilePath is hashed as an empty string, so null and "" share a hash even
            // though Equals treats them as different. That only causes a collision, since unequal
            // objects may share a hash.
            hash.Add(FilePath ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hash.Add(Class, StringComparer.OrdinalIgnoreCase);
            hash.Add(ClassGuid, StringComparer.OrdinalIgnoreCase);
            hash.Add(Provider, StringComparer.OrdinalIgnoreCase);
            hash.Add(DriverDate, StringComparer.OrdinalIgnoreCase);
            hash.Add(DriverVersion, StringComparer.OrdinalIgnoreCase);
            return hash.ToHashCode();
        }

        public static bool operator ==(SoftpaqInfoInf left, SoftpaqInfoInf right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoInf left, SoftpaqInfoInf right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
