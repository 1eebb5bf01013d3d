/*
 * Models one platform entry that can be read from or written to XML and JSON. The two date strings
 * are XML attributes, the system id and family are child elements, and three lists collect
 * repeated product name, OS and in-progress OS elements. Equality is by value: the four strings
 * are compared ordinally ignoring case, and each list goes to the ItemsEqual extension. The == and
 * != operators and Equals(object) all end in the typed Equals, and GetHashCode uses the same case
 * rule so that equal platforms hash alike.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.PlatformListModels
{
    [Serializable]
    [XmlRoot(ElementName = "Platform")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Platform : IEquatable<Platform>
    {
        #region Data Members

        /// <summary>
        /// Dates stay as the raw attribute text and nothing here parses them, so equality compares
        /// them as strings, not as points in time.
        /// </summary>
        [XmlAttribute(AttributeName = "DateAdded")]
        [JsonProperty("dateAdded")]
        public string DateAdded { get; set; }

        [XmlAttribute(AttributeName = "DateLastModified")]
        [JsonProperty("dateLastModified")]
        public string DateLastModified { get; set; }

        [XmlElement(ElementName = "SystemID")]
        [JsonProperty("systemId")]
        public string SystemId { get; set; }

        [XmlElement(ElementName = "SystemFamily")]
        [JsonProperty("systemFamily")]
        public string SystemFamily { get; set; }

        /// <summary>
        /// XmlElement on a list has no wrapping element: each sibling &lt;ProductName&gt; under
        /// &lt;Platform&gt; becomes one item, in document order, and the list is written back the
        /// same way.
        /// </summary>
        [XmlElement(ElementName = "ProductName")]
        [JsonProperty("productName")]
        public List<PlatformProductName> ProductNames { get; set; }

        [XmlElement(ElementName = "OS")]
        [JsonProperty("Os")]
        public List<PlatformOs> Oses { get; set; }

        [XmlElement(ElementName = "OSInProgress")]
        [JsonProperty("osInProgress")]
        public List<PlatformOsInProgress> OsInProgress { get; set; }

        #endregion


        #region IEquatable<Platform> Members

        public bool Equals(Platform other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The && chain stops at the first member that differs, so the list comparisons run
            // only when all four strings match, e.g. "abc" and "ABC" as SystemFamily.
            return string.Equals(DateAdded, other.DateAdded, StringComparison.OrdinalIgnoreCase)
                && string.Equals(DateLastModified, other.DateLastModified, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SystemId, other.SystemId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(SystemFamily, other.SystemFamily, StringComparison.OrdinalIgnoreCase)
                && ProductNames.ItemsEqual(other.ProductNames)
                && Oses.ItemsEqual(other.Oses)
                && OsInProgress.ItemsEqual(other.OsInProgress);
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

            // Requires the exact same runtime type, so a derived-class instance never equals a
            // plain Platform even when it holds identical data.
            return obj.GetType() == GetType() && Equals((Platform) obj);
        }

        public override int GetHashCode()
        {
            // Null strings are hashed as "", so null and empty collide but Equals still tells them
            // apart; the lists contribute only their Count, so platforms whose lists differ only
            // in content share a hash and Equals decides.
            var hashCode = new HashCode();
            hashCode.Add(DateAdded ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DateLastModified ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SystemId ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SystemFamily ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ProductNames?.Count);
            hashCode.Add(Oses?.Count);
            hashCode.Add(OsInProgress?.Count);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(Platform left, Platform right)
        {
            // object.Equals returns true for two nulls, false when only one side is null, and
            // otherwise calls the overridden Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(Platform left, Platform right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            return "System Id: " + SystemId + ", Product Family: " + SystemFamily;
        }

        private string DebuggerDisplay => "Platform - " + ToString();

        #endregion
    }
}
