using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SdmModelCatalog
{
    /// <summary>
    /// A catalog package; SupportedOS holds the ids of the operating systems it serves as one text.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Softpaq")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Softpaq : IEquatable<Softpaq>
    {
        [XmlElement(ElementName = "SupportedOS")]
        [JsonProperty("supportedOs")]
        public string SupportedOS { get; set; }

        [XmlAttribute(AttributeName = "Id")]
        [JsonProperty("id")]
        public string Id { get; set; }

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

            return
                string.Equals(this.Id, other.Id, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(this.SupportedOS, other.SupportedOS, StringComparison.OrdinalIgnoreCase);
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

        public override int GetHashCode()
        {
            var hashCode = default(HashCode);

            hashCode.Add(this.Id ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(this.SupportedOS ?? string.Empty, StringComparer.OrdinalIgnoreCase);

            return hashCode.ToHashCode();
        }

        public static bool operator ==(Softpaq left, Softpaq right) => Equals(left, right);
        public static bool operator !=(Softpaq left, Softpaq right) => !Equals(left, right);

        #endregion

        public override string ToString()
        {
            return $"Id: {this.Id}, SupportedOS: {this.SupportedOS}";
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
