/*
 * Holds one product name of a platform as it appears in XML: the element's text is the name, and
 * it carries an Id attribute and a boolean compliance attribute. Equality compares Id and Name
 * ordinally ignoring case and compares the flag exactly. The hash combines the same three values,
 * so equal instances hash alike.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.PlatformListModels
{
    [Serializable]
    [XmlRoot(ElementName = "ProductName")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PlatformProductName : IEquatable<PlatformProductName>
    {
        #region Data Members

        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// DataType "boolean" makes XmlSerializer treat the attribute as an XML Schema boolean, so
        /// "true", "false", "1" and "0" are read. A missing attribute leaves the property at false.
        /// </summary>
        [XmlAttribute(AttributeName = "DPBCompliant", DataType = "boolean")]
        [JsonProperty("dpbCompliant")]
        public bool DriverPackBuildCompliant { get; set; }

        /// <summary>
        /// XmlText binds the element's inner text, e.g. &lt;ProductName
        /// Id="a"&gt;text&lt;/ProductName&gt; gives Name "text" and Id "a".
        /// </summary>
        [XmlText]
        [JsonProperty("name")]
        public string Name { get; set; }

        #endregion


        #region IEquatable<PlatformProductName> Members

        public bool Equals(PlatformProductName other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The flag must match exactly while both strings ignore case; two null names count as
            // equal.
            return string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase)
                && DriverPackBuildCompliant == other.DriverPackBuildCompliant
                && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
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

            return obj.GetType() == GetType() && Equals((PlatformProductName) obj);
        }

        public override int GetHashCode()
        {
            // A null string contributes 0, and a non-null one uses the case-insensitive comparer,
            // so "abc" and "ABC" hash alike, as Equals requires.
            return HashCode.Combine(
                Id == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Id),
                DriverPackBuildCompliant,
                Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name));
        }

        public static bool operator ==(PlatformProductName left, PlatformProductName right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(PlatformProductName left, PlatformProductName right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            return "Id: " + Id + ", Name: " + Name;
        }

        private string DebuggerDisplay => "PlatformProductName - " + ToString();

        #endregion
    }
}
