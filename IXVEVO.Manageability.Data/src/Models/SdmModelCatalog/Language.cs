/*
 * Describes one catalog language. Name and LCID come from XML child elements and Id from an XML
 * attribute, and each maps to a camel-case JSON name. Two languages are equal when both strings
 * match ignoring case and the integer Ids are identical. The hash mixes the same three values in
 * the same way, so equal objects hash alike.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    [Serializable]
    [XmlRoot(ElementName = "Language")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Language : IEquatable<Language>
    {
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "LCID")]
        [JsonProperty("lcId")]
        public string LCID { get; set; }

        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        #region IEquatable<Language>

        /// <summary>
        /// True only if all three parts match. For example, Name "English" and "ENGLISH" with the
        /// same LCID and Id 1 on both sides are equal, while Id 1 against Id 2 is not.
        /// </summary>
        public bool Equals(Language other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                this.Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) &&
                this.LCID.Equals(other.LCID, StringComparison.OrdinalIgnoreCase) &&
                this.Id == other.Id;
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

            // Exact type comparison means a derived-class instance never equals a plain Language.
            return (obj.GetType() == this.GetType()) && this.Equals((Language)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = default(HashCode);

            hashCode.Add(this.Name, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.LCID, StringComparer.OrdinalIgnoreCase);
            // Id uses its default int hash, which matches the exact == check in Equals.
            hashCode.Add(this.Id);

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Both operators go through object.Equals, so two nulls compare equal and a single null
        /// compares unequal without being dereferenced.
        /// </summary>
        public static bool operator ==(Language left, Language right) => Equals(left, right);
        public static bool operator !=(Language left, Language right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, Name: {this.Name}, LCID: {this.LCID}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "Language - " + this.ToString();
            }
        }
    }
}
