/*
 * Wraps a single INF path given as the text content of an InfPath element. Equality compares that
 * path ordinally ignoring case, and the hash uses the same comparer. Paths differing only in
 * letter case therefore count as one.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("InfPath")]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoInfPath : IEquatable<SoftpaqInfoInfPath>
    {
        /// <summary>
        /// XmlText binds the element's own inner text to this property instead of a child element.
        /// </summary>
        [XmlText]
        [JsonProperty("infPath")]
        public string InfPath { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfo)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            return $"{nameof(InfPath)}: {(InfPath)}";
        }

        #region Equality Members
        public bool Equals(SoftpaqInfoInfPath other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // "Driver\a.inf" and "DRIVER\A.INF" are equal; a null path equals only another null.
            return string.Equals(InfPath, other.InfPath, StringComparison.OrdinalIgnoreCase);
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

            return Equals((SoftpaqInfoInfPath) obj);
        }

        public override int GetHashCode()
        {
            // A null path hashes to 0 without calling the comparer. Any other path gets the
            // case-insensitive hash, which stays consistent with Equals.
            return InfPath == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(InfPath);
        }

        public static bool operator ==(SoftpaqInfoInfPath left, SoftpaqInfoInfPath right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoInfPath left, SoftpaqInfoInfPath right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
