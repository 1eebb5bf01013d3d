/*
 * Describes one in-progress OS entry of a platform, read from an <OSInProgress> element. Child
 * elements give the version, architecture, description, capture and release strings, and
 * attributes give an id and two date strings. Equality is by value over all eight strings, ordinal
 * and ignoring case, and the operators and Equals(object) funnel into the typed Equals.
 * GetHashCode hashes seven of those strings with the same comparer.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.PlatformListModels
{
    [Serializable]
    [XmlRoot(ElementName = "OSInProgress")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PlatformOsInProgress : IEquatable<PlatformOsInProgress>
    {
        #region Data Members

        [XmlElement(ElementName = "OSVersion")]
        [JsonProperty("osVersion")]
        public string OsVersion { get; set; }

        [XmlElement(ElementName = "OSArchitecture")]
        [JsonProperty("osArchitecture")]
        public string OsArchitecture { get; set; }

        [XmlElement(ElementName = "OSDescription")]
        [JsonProperty("osDescription")]
        public string OsDescription { get; set; }

        [XmlElement(ElementName = "OSFromCapture")]
        [JsonProperty("osFromCapture")]
        public string OsFromCapture { get; set; }

        [XmlElement(ElementName = "OSReleaseId")]
        [JsonProperty("osReleaseId")]
        public string OsReleaseId { get; set; }

        /// <summary>
        /// Id and the two dates are attributes of &lt;OSInProgress&gt;; the other five strings are
        /// its child elements.
        /// </summary>
        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "DateAdded")]
        [JsonProperty("dateAdded")]
        public string DateAdded { get; set; }

        [XmlAttribute(AttributeName = "DateLastModifiedFromXML")]
        [JsonProperty("dateLastModifiedFromXml")]
        public string DateLastModifiedFromXml { get; set; }

        #endregion


        #region IEquatable<PlatformOSInProgress> Members

        public bool Equals(PlatformOsInProgress other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // All eight strings must match ignoring case, so "x64" equals "X64". Two nulls match,
            // but a null and an empty string do not.
            return string.Equals(OsVersion, other.OsVersion, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsArchitecture, other.OsArchitecture, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsDescription, other.OsDescription, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsFromCapture, other.OsFromCapture, StringComparison.OrdinalIgnoreCase)
                && string.Equals(OsReleaseId, other.OsReleaseId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase)
                && string.Equals(DateAdded, other.DateAdded, StringComparison.OrdinalIgnoreCase)
                && string.Equals(DateLastModifiedFromXml, other.DateLastModifiedFromXml, StringComparison.OrdinalIgnoreCase);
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
            
            // The exact runtime type must match before the cast, so a subclass instance with the
            // same values is never equal.
            return obj.GetType() == GetType() && Equals((PlatformOsInProgress) obj);
        }

        public override int GetHashCode()
        {
            // DateLastModifiedFromXml is left out of the hash even though Equals compares it.
            // Equal objects still hash alike, and entries that differ only in that date simply
            // share a hash. Null maps to "", so it hashes like an empty string.
            var hashCode = new HashCode();
            hashCode.Add(OsVersion ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(OsArchitecture ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(OsDescription ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(OsFromCapture ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(OsReleaseId ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Id ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DateAdded ?? "", StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(PlatformOsInProgress left, PlatformOsInProgress right)
        {
            // object.Equals handles null on either side first, then calls the overridden
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(PlatformOsInProgress left, PlatformOsInProgress right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            // Only four fields are shown; string concatenation turns a null field into empty text
            // rather than failing.
            return "Id: " + Id + ", Desc: " + OsDescription + ", Architecture: " + OsArchitecture + ", Version: " + OsVersion;
        }

        private string DebuggerDisplay => "PlatformOsInProgress - " + ToString();

        #endregion
    }
}
