/*
 * Models one OS element with an integer Id attribute and the Lang entries beneath it, for both XML
 * and JSON. Equality compares Id and the Languages lists item by item in order. That runs
 * Language.Equals on each entry, so every Softpaq list is compared as well. The hash mixes the
 * language count with Id, and ToString backs the debugger display.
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
    /// This shares its name with System.OperatingSystem. In files that import both namespaces, the
    /// reference is ambiguous and must be qualified.
    /// </summary>
    [XmlRoot(ElementName = "OS")]
    [Serializable]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class OperatingSystem : IEquatable<OperatingSystem>
    {
        /// <summary>
        /// Lang elements repeat directly under OS, with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "Lang")]
        [JsonProperty("languages")]
        public List<Language> Languages { get; set; }
        /// <summary>
        /// Id must parse as an int, or XML deserialization fails.
        /// </summary>
        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        #region Equality Members
        public bool Equals(OperatingSystem other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A null list only equals another null list, so an empty list and a null list differ.
            return (ReferenceEquals(Languages, other.Languages)
                    || (Languages != null && other.Languages != null && Languages.SequenceEqual(other.Languages)))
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

            // The exact type match keeps subclass instances from comparing equal to a base
            // OperatingSystem.
            return obj.GetType() == GetType() && Equals((OperatingSystem) obj);
        }

        public override int GetHashCode()
        {
            // Equal instances always have equal counts because SequenceEqual demands the same
            // length, and two null lists both hash a null count. Id 5 with three languages hashes
            // the same whatever those languages hold.
            return HashCode.Combine(Languages?.Count, Id);
        }

        public static bool operator ==(OperatingSystem left, OperatingSystem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(OperatingSystem left, OperatingSystem right)
        {
            return !Equals(left, right);
        }
        #endregion

        public override string ToString()
        {
            return $"OS {nameof(Id)}: {Id}, {nameof(Languages)}: {Languages?.Count}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(OperatingSystem)} - {ToString()}";
            }
        }
    }
}
