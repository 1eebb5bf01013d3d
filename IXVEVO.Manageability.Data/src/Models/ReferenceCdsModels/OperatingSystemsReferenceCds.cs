/*
 * Wraps the <OperatingSystems> element of a reference document, collecting repeated <OSRaw> and
 * <OS> children into two string lists. Two instances are equal when both lists match through the
 * ItemsEqual extension. The hash uses only the two list counts, and DocReferenceCds folds this
 * hash into its own.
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
    [XmlRoot(ElementName = "OperatingSystems")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class OperatingSystemsReferenceCds : IEquatable<OperatingSystemsReferenceCds>
    {
        #region Data Members

        /// <summary>
        /// XmlElement on a list means no wrapper element: every &lt;OSRaw&gt; directly under
        /// &lt;OperatingSystems&gt; is appended here in document order.
        /// </summary>
        [XmlElement(ElementName = "OSRaw")]
        [JsonProperty("osRaw")]
        public List<string> OsRaw { get; set; }

        [XmlElement(ElementName = "OS")]
        [JsonProperty("os")]
        public List<string> Oses { get; set; }

        #endregion

        #region IEquatable<OperatingSystemsReferenceCds> Members

        public bool Equals(OperatingSystemsReferenceCds other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Both lists are compared item by item, in order, after checking for null.
            return OsRaw.ItemsEqual(other.OsRaw) && Oses.ItemsEqual(other.Oses);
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

            // The exact runtime type must match before the cast; a derived type is never equal.
            return obj.GetType() == GetType() && Equals((OperatingSystemsReferenceCds) obj);
        }

        public override int GetHashCode()
        {
            // Only the counts go in, and a null list adds null. For example, two instances that
            // each hold two OSRaw entries and one OS entry share a hash whatever the strings are,
            // and Equals settles the rest.
            return HashCode.Combine(OsRaw?.Count, Oses?.Count);
        }

        public static bool operator ==(OperatingSystemsReferenceCds left, OperatingSystemsReferenceCds right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(OperatingSystemsReferenceCds left, OperatingSystemsReferenceCds right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            return $"OS: {Oses.Count}, OSRaw: {OsRaw.Count}";
        }

        private string DebuggerDisplay => "OperatingSystemsReferenceCds - " + ToString();

        #endregion
    }
}
