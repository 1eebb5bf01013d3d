using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// A BIOS image's bin file, date, family and version, all held as strings. Equality ignores
    /// case on every field.
    /// </summary>
    [XmlRoot("BiosDetail")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class BiosDetail : IEquatable<BiosDetail>
    {
        [XmlElement("BinFile")]
        [JsonProperty("binFile")]
        [global::System.Text.Json.Serialization.JsonPropertyName("binFile")]
        public string BinFile { get; set; }
        [XmlElement("BiosDate")]
        [JsonProperty("biosDate")]
        [global::System.Text.Json.Serialization.JsonPropertyName("biosDate")]
        public string BiosDate { get; set; }
        [XmlElement("BiosFamily")]
        [JsonProperty("biosFamily")]
        [global::System.Text.Json.Serialization.JsonPropertyName("biosFamily")]
        public string BiosFamily { get; set; }
        [XmlElement("BiosVersion")]
        [JsonProperty("biosVersion")]
        [global::System.Text.Json.Serialization.JsonPropertyName("biosVersion")]
        public string BiosVersion { get; set; }

        public override string ToString()
        {
            return $"BinFile: {BinFile}, " +
                   $"BiosDate: {BiosDate}, " +
                   $"BiosFamily: {BiosFamily}, " +
                   $"BiosVersion: {BiosVersion}";
        }

        private string DebuggerDisplay => $"BiosDetail - {ToString()}";

        public bool Equals(BiosDetail other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(BinFile, other.BinFile, StringComparison.OrdinalIgnoreCase) && string.Equals(BiosDate, other.BiosDate, StringComparison.OrdinalIgnoreCase) && string.Equals(BiosFamily, other.BiosFamily, StringComparison.OrdinalIgnoreCase) && string.Equals(BiosVersion, other.BiosVersion, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((BiosDetail)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(BinFile ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(BiosDate ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(BiosFamily ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(BiosVersion ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(BiosDetail left, BiosDetail right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(BiosDetail left, BiosDetail right)
        {
            return !Equals(left, right);
        }
    }
}
