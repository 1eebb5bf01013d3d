/*
 * Describes one softpaq reference in a product model file, with an integer Id and a superseded
 * marker read from the short XML attribute S. Equality needs the same Id and an exactly equal
 * Superseded string. This is case-sensitive, while the other models here that compare strings
 * ignore case.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmProductModel
{
    [Serializable]
    [XmlRoot(ElementName = "SP")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Softpaq : IEquatable<Softpaq>
    {
        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "S")]
        [JsonProperty("superseded")]
        public string Superseded { get; set; }

        #region IEquatable<Softpaq>
        public bool Equals(Softpaq other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String == is ordinal and case-sensitive and treats two nulls as equal, so "Y" and
            // "y" differ.
            return
                (this.Id == other.Id) &&
                (this.Superseded == other.Superseded);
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

            return (obj.GetType() == this.GetType()) && this.Equals((Softpaq)obj);
        }

        /// <summary>
        /// HashCode.Combine uses the default case-sensitive string hash, matching the ==
        /// comparison. Making Equals ignore case would need a case-insensitive hash as well.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(this.Id, this.Superseded);

        public static bool operator ==(Softpaq left, Softpaq right) => Equals(left, right);
        public static bool operator !=(Softpaq left, Softpaq right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, Superseded: {this.Superseded}";
        }

        private string DebuggerDisplay
        {
            get
            {
                return "Softpaq - " + this.ToString();
            }
        }
    }
}
