/*
 * Root of a reference document list: the repeated <doc> children of <ImagePal> become
 * DocReferenceCds items, and FileName is held beside them without being serialized. Equality needs
 * the documents to match through ItemsEqual and the file names to match ignoring case, so the same
 * content under two file names is not equal.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.ReferenceCdsModels
{
    [Serializable]
    [XmlRoot(ElementName = "ImagePal")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ReferenceCds : IEquatable<ReferenceCds>
    {
        #region Data Members

        /// <summary>
        /// There is no wrapper element: each &lt;doc&gt; directly under the root joins this list in
        /// order. The root name is the same as PlatformListRoot's, so the type handed to the
        /// serializer decides which model a file becomes.
        /// </summary>
        [XmlElement(ElementName = "doc")]
        [JsonProperty("doc")]
        public List<DocReferenceCds> Documents { get; set; }

        /// <summary>
        /// Ignored by XML and JSON, yet it takes part in Equals and GetHashCode, so two loaded
        /// lists compare equal only if both have matching file names assigned.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string FileName { get; set; }

        #endregion

        #region IEquatable<ReferenceCds> Members

        public bool Equals(ReferenceCds other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The documents are compared first; the file name check runs only if they match.
            return Documents.ItemsEqual(other.Documents) && string.Equals(FileName, other.FileName, StringComparison.OrdinalIgnoreCase);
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

            return obj.GetType() == GetType() && Equals((ReferenceCds) obj);
        }

        public override int GetHashCode()
        {
            // The hash uses the document count and the file name, not the documents themselves, so
            // lists with the same count and name collide and Equals decides.
            var hashCode = new HashCode();
            hashCode.Add(Documents?.Count);
            hashCode.Add(FileName, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(ReferenceCds left, ReferenceCds right)
        {
            // object.Equals handles null operands, then calls the overridden Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(ReferenceCds left, ReferenceCds right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            return $"Documents: {Documents?.Count}";
        }

        private string DebuggerDisplay => "ReferenceCds - " + ToString();

        #endregion
    }
}
