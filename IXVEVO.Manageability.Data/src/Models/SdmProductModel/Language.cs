/*
 * Models one Lang element that carries an integer Id attribute and its Softpaq entries, and can be
 * read from XML or JSON. Two instances are equal when their Ids match and their Softpaqs lists
 * hold equal items in the same order. The hash uses Id alone, which stays consistent because equal
 * instances always share an Id. ToString feeds the debugger display.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductModel
{
    /// <summary>
    /// A language entry within an OS, identified by its Id attribute. SP elements repeat directly
    /// under Lang.
    /// </summary>
    [XmlRoot(ElementName = "Lang")]
    [Serializable]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class Language : IEquatable<Language>
    {
        [XmlElement(ElementName = "SP")]
        [JsonProperty("softpaqs")]
        public List<Softpaq> Softpaqs { get; set; }
        /// <summary>
        /// Id is an XML attribute, so its text must parse as an int, or deserialization fails.
        /// </summary>
        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        #region Equality Members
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

            // Two null lists count as equal through ReferenceEquals, but a null list never equals
            // an empty one, and [a, b] differs from [b, a] because SequenceEqual checks both
            // length and order.
            return (ReferenceEquals(Softpaqs, other.Softpaqs)
                    || (Softpaqs != null && other.Softpaqs != null && Softpaqs.SequenceEqual(other.Softpaqs)))
                   && Id == other.Id;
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

            // Requires the exact runtime type, so a subclass instance never equals a plain
            // Language.
            return obj.GetType() == GetType() && Equals((Language) obj);
        }

        public override int GetHashCode()
        {
            // Languages with the same Id but different Softpaqs share a hash, and Equals then
            // tells them apart.
            return HashCode.Combine(Id);
        }

        public static bool operator ==(Language left, Language right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Language left, Language right)
        {
            return !Equals(left, right);
        }
        #endregion

        public override string ToString()
        {
            return $"{nameof(Language)} {nameof(Id)}: {Id}, {nameof(Softpaqs)}: {Softpaqs?.Count}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(Language)} - {ToString()}";
            }
        }
    }
}
