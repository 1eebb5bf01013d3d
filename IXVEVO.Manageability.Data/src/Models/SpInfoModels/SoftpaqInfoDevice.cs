/*
 * Describes one hardware device entry under an INF. It has two boolean flags read as XML
 * attributes, a device id, a list of OS entries, and a further flag read from a child element.
 * Equality and hashing use DeviceId ignoring case, plus UsesSystemDrivers and CvaVerified.
 * DeviceInserted and the OS list are ignored, so records differing only there are equal.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("Device")]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoDevice : IEquatable<SoftpaqInfoDevice>
    {
        /// <summary>
        /// Neither this flag nor DeviceInserted has a JsonProperty, so their JSON names come from
        /// the serializer's default naming rather than a fixed camelCase name.
        /// </summary>
        [XmlAttribute("CvaVerified")]
        public bool CvaVerified { get; set; }

        [XmlAttribute("DeviceInserted")]
        public bool DeviceInserted { get; set; }

        [XmlElement("Id")]
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [XmlElement("OS")]
        [JsonProperty("oses")]
        public List<SoftpaqInfoOs> Oses { get; set; }

        /// <summary>
        /// Unlike the two flags above, this one is a child element rather than an attribute.
        /// XmlSerializer expects xsd boolean text for it, such as "true" or "1".
        /// </summary>
        [XmlElement("UsesSystemDrivers")]
        [JsonProperty("usesSystemDrivers")]
        public bool UsesSystemDrivers { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoDevice)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            return $"{nameof(DeviceId)}: {DeviceId}, {nameof(CvaVerified)}: {CvaVerified}, {nameof(DeviceInserted)}: {DeviceInserted}, OSes: {Oses?.Count}";
        }

        #region Equality Members
        public bool Equals(SoftpaqInfoDevice other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Ids "abc" and "ABC" with the same two flags are equal; flip CvaVerified on one and
            // they are not. DeviceInserted never affects the result.
            return string.Equals(DeviceId, other.DeviceId, StringComparison.OrdinalIgnoreCase)
                && UsesSystemDrivers == other.UsesSystemDrivers
                && CvaVerified == other.CvaVerified;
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

            return obj.GetType() == GetType() && Equals((SoftpaqInfoDevice) obj);
        }

        /// <summary>
        /// Adds the same three values Equals compares, with the id in case-insensitive form, so
        /// equal devices hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(DeviceId, StringComparer.OrdinalIgnoreCase);
            hash.Add(UsesSystemDrivers);
            hash.Add(CvaVerified);
            return hash.ToHashCode();
        }

        public static bool operator ==(SoftpaqInfoDevice left, SoftpaqInfoDevice right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoDevice left, SoftpaqInfoDevice right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
