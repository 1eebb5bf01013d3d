/*
 * Wraps one operating system name held as element text. It declares no root name, so the
 * XmlElement on the containing property ("OS" or "UnsupportedOS") sets the element name. Equality
 * and hashing ignore letter case.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoOs : IEquatable<SoftpaqInfoOs>
    {
        [XmlText]
        [JsonProperty("os")]
        public string Os { get; set; }

        #region Equality Members
        public bool Equals(SoftpaqInfoOs other)
        {
            if (other is null)
            {
                return false;
            }

            // Returns true at once for the same reference. Otherwise it compares ordinally
            // ignoring case, and null equals only null.
            return ReferenceEquals(this, other) || string.Equals(Os, other.Os, StringComparison.OrdinalIgnoreCase);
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

            return obj.GetType() == GetType() && Equals((SoftpaqInfoOs) obj);
        }

        public override int GetHashCode()
        {
            // Returns 0 when IsNotNull reports false for Os. Otherwise it returns the
            // case-insensitive hash, which matches Equals.
            return Os.IsNotNull() ? StringComparer.OrdinalIgnoreCase.GetHashCode(Os) : 0;
        }

        public static bool operator ==(SoftpaqInfoOs left, SoftpaqInfoOs right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoOs left, SoftpaqInfoOs right)
        {
            return !Equals(left, right);
        }
        #endregion

        public override string ToString()
        {
            return $"OS: {Os}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoOs)} - {ToString()}";
            }
        }
    }
}
