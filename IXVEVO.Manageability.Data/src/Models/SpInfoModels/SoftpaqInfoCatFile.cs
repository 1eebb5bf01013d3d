/*
 * Describes a catalog file entry of an INF: an id, a file name, and a list of OS entries taken
 * from repeated "OS" child elements. Two entries are equal when id and file name match ignoring
 * letter case. The Oses list plays no part in equality or hashing, so entries listing different
 * operating systems still compare equal.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("CatFile")]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoCatFile : IEquatable<SoftpaqInfoCatFile>
    {
        [XmlElement("Id")]
        [JsonProperty("id")]
        public string CatFileId { get; set; }
        [XmlElement("Filename")]
        [JsonProperty("filename")]
        public string Filename { get; set; }
        [XmlElement("OS")]
        [JsonProperty("os")]
        public virtual List<SoftpaqInfoOs> Oses { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoCatFile)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            // Shows only how many OS entries there are. When Oses is null, the count prints as
            // empty text.
            return $"{nameof(CatFileId)}: {CatFileId}, {nameof(Filename)}: {Filename}, OSes: {Oses?.Count}";
        }

        #region Equality Members
        public bool Equals(SoftpaqInfoCatFile other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares both keys ordinally, ignoring case; a null key matches only another null.
            return string.Equals(CatFileId, other.CatFileId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Filename, other.Filename, StringComparison.OrdinalIgnoreCase);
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

            return obj.GetType() == GetType() && Equals((SoftpaqInfoCatFile) obj);
        }

        /// <summary>
        /// Hashes exactly the two fields Equals compares, with the same comparer, so the two stay
        /// consistent.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(CatFileId, StringComparer.OrdinalIgnoreCase);
            hash.Add(Filename, StringComparer.OrdinalIgnoreCase);
            return hash.ToHashCode();
        }

        /// <summary>
        /// Goes through static object.Equals, which handles null operands before calling
        /// Equals(object).
        /// </summary>
        public static bool operator ==(SoftpaqInfoCatFile left, SoftpaqInfoCatFile right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SoftpaqInfoCatFile left, SoftpaqInfoCatFile right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
