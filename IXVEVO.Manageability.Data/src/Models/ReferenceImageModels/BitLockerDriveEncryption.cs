/*
 * Holds the BitLocker state of one volume as a serializable record: device id, persistent volume
 * id, drive letter and protection status. It maps to JSON under camelCase names and to XML under a
 * BDE root. Equality, hashing and ordering all treat the four strings with ordinal
 * case-insensitive rules, so two records that differ only in letter case are equal, hash alike and
 * compare as 0. CompareTo(object) narrows to the typed CompareTo. The == and != operators go
 * through the static object.Equals, which reaches the overridden Equals(object) and then the typed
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
    [XmlRoot(ElementName="BDE")]
    [global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class BitLockerDriveEncryption : IEquatable<BitLockerDriveEncryption>, IComparable<BitLockerDriveEncryption>, IComparable
    {
        [JsonProperty("deviceId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        [XmlElement(ElementName="DeviceID")]
        public string? DeviceId {get;set;}

        [JsonProperty("persistentVolumeId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("persistentVolumeId")]
        [XmlElement(ElementName="PersistentVolumeID")]
        public string? PersistentVolumeId {get;set;}

        [JsonProperty("driveLetter")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driveLetter")]
        [XmlElement(ElementName="DriveLetter")]
        public string? DriveLetter {get;set;}

        [JsonProperty("protectionStatus")]
        [global::System.Text.Json.Serialization.JsonPropertyName("protectionStatus")]
        [XmlElement(ElementName="ProtectionStatus")]
        public string? ProtectionStatus {get;set;}
                
        /// <summary>
        /// Property for debugger
        /// </summary>
        protected string DebuggerDisplay
        {
            get
            {
                // Reuses ToString, so the debugger view and any logged text show the same field
                // list.
                return $"BitLockerDriveEncryption - {this}";
            }
        }
        
        /// <summary>
        /// Override ToString
        /// </summary>
        public override string ToString()
        {
            return $"DeviceId: {DeviceId}, PersistentVolumeId: {PersistentVolumeId}, DriveLetter: {DriveLetter}, ProtectionStatus: {ProtectionStatus}";
        }

        #region IComparable<BitLockerDriveEncryption> & IComparable

        /// <summary>
        /// CompareTo
        /// </summary>
        public int CompareTo(object? obj)
        {
            // A null argument sorts before every instance, as the IComparable contract expects.
            if (obj == null)
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            // A non-null object of any other type is rejected with an exception instead of being
            // ordered.
            if (!(obj is BitLockerDriveEncryption other))
            {
                throw new ArgumentException($"Object must be of type {nameof(BitLockerDriveEncryption)}");
            }

            return CompareTo(other);
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        public int CompareTo(BitLockerDriveEncryption? other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            if (other is null)
            {
                return 1; 
            }

            // Fields are compared in a fixed priority: device id, then volume id, then drive
            // letter, then status, and the first nonzero result decides. A null string sorts
            // before any non-null one. For example, "c:" against "D:" compares 'C' with 'D' after
            // case folding and gives a negative result.
            var result = string.Compare(DeviceId, other.DeviceId, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            result = string.Compare(PersistentVolumeId, other.PersistentVolumeId, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            result = string.Compare(DriveLetter, other.DriveLetter, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
            {
                return result;
            }
            return string.Compare(ProtectionStatus, other.ProtectionStatus, StringComparison.OrdinalIgnoreCase);  
        }

        #endregion
        
        public bool Equals(BitLockerDriveEncryption? other)
        {
            if (other is null)
            {
                return false;
            }
        
            if (ReferenceEquals(this, other))
            {
                return true;
            }
        
            // Uses the same case-insensitive rule as GetHashCode and CompareTo; if the rules
            // differed, hashed sets and sorted lists would disagree about which records are
            // duplicates.
            return string.Equals(DeviceId, other.DeviceId, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(PersistentVolumeId, other.PersistentVolumeId, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(DriveLetter, other.DriveLetter, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(ProtectionStatus, other.ProtectionStatus, StringComparison.OrdinalIgnoreCase);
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
        
            // Requires the exact runtime type, so an instance of a derived class never equals a
            // base instance even when all four fields match.
            return obj.GetType() == GetType() && Equals((BitLockerDriveEncryption) obj);
        }
        
        /// <summary>
        /// GetHashCode override
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // Each string is hashed through the ordinal case-insensitive comparer, so values that
            // Equals treats as equal, such as "ON" and "on", produce the same hash; null values
            // are accepted.
            hashCode.Add(DeviceId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(PersistentVolumeId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DriveLetter, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ProtectionStatus, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// == override
        /// </summary>
        public static bool operator == (BitLockerDriveEncryption? left, BitLockerDriveEncryption? right) => Equals(left, right);

        /// <summary>
        /// != override
        /// </summary>
        public static bool operator != (BitLockerDriveEncryption? left, BitLockerDriveEncryption? right) => !Equals(left, right);
    }
}
