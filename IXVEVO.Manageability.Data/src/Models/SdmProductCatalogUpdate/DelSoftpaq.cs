/*
 * Describes one softpaq listed for removal in a catalog update, with Id, Colid and Supersede all
 * read from XML attributes. Identity rests on Id and Colid alone, compared ignoring case.
 * Supersede is kept and printed but plays no part in equality or hashing, so two entries that
 * differ only in Supersede count as duplicates in a set.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductCatalogUpdate
{
    [Serializable]
    [XmlRoot(ElementName = "DelSoftpaq")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class DelSoftpaq : IEquatable<DelSoftpaq>
    {
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "Colid")]
        public string Colid { get; set; }

        [XmlAttribute(AttributeName = "Supersede")]
        public string Supersede { get; set; }

        #region IEquatable<DelSoftpaq>
        /// <summary>
        /// The static string.Equals takes nulls without calling an instance method: null equals
        /// null, and null never equals a non-null string. Id "12" with Colid null on both sides
        /// therefore matches.
        /// </summary>
        public bool Equals(DelSoftpaq other)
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
                string.Equals(this.Id, other.Id, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(this.Colid, other.Colid, StringComparison.OrdinalIgnoreCase);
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

            // Exact runtime type match is required, so a derived-class instance never equals a
            // plain DelSoftpaq.
            return (obj.GetType() == this.GetType()) && this.Equals((DelSoftpaq)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = default(HashCode);

            // Supersede is left out of the hash because it is left out of Equals. Adding it to
            // only one of the two would let equal objects hash differently.
            hashCode.Add(this.Id, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.Colid, StringComparer.OrdinalIgnoreCase);

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// object.Equals handles null on either side before calling Equals(object).
        /// </summary>
        public static bool operator ==(DelSoftpaq left, DelSoftpaq right) => Equals(left, right);
        public static bool operator !=(DelSoftpaq left, DelSoftpaq right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, Colid: {this.Colid}, Supersede: {this.Supersede}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "DelSoftpaq - " + this.ToString();
            }
        }
    }
}
