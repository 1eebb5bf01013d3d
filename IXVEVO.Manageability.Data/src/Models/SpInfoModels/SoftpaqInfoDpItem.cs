/*
 * Holds one name and version pair listed under a Softpaq as a DPItem element. Two items are equal
 * when both name and version match ignoring case. The hash is built from the same two values with
 * the same comparer, so the items can be deduplicated in hash-based sets.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("DPItem")]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoDpItem : IEquatable<SoftpaqInfoDpItem>
    {
        [XmlElement("Name")]
        [JsonProperty("name")]
        public string Name { get; set; }
        [XmlElement("Version")]
        [JsonProperty("version")]
        public string Version { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoDpItem)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            return $"{nameof(Name)}: {Name}, {nameof(Version)}: {Version}";
        }

        #region Equality Members
        public bool Equals(SoftpaqInfoDpItem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Versions compare as text, so "1.0" and "1.0.0" are different. A null Name or Version
            // equals only another null.
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Version, other.Version, StringComparison.OrdinalIgnoreCase);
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

            // An exact runtime type match is required, so a subclass instance never equals a base
            // one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SoftpaqInfoDpItem) obj);
        }

        /// <summary>
        /// Both fields go through the case-insensitive comparer, so "Audio" and "AUDIO" with the
        /// same version hash alike, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Name, StringComparer.OrdinalIgnoreCase);
            hash.Add(Version, StringComparer.OrdinalIgnoreCase);
            return hash.ToHashCode();
        }

        public static bool operator ==(SoftpaqInfoDpItem left, SoftpaqInfoDpItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoDpItem left, SoftpaqInfoDpItem right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
