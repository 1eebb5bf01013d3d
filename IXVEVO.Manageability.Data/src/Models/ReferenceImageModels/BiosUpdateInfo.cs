using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// A BIOS update listed among a system's solutions: an UpdateInfo that also carries the BIOS
    /// release date and the BIOS family it applies to.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "UpdateInfo")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [JsonObject(MemberSerialization.OptIn)]
    public class BiosUpdateInfo : UpdateInfo, IEquatable<BiosUpdateInfo>
    {
        /// <summary>BiosDate attribute.</summary>
        [XmlAttribute(AttributeName = "BiosDate")]
        [JsonProperty("biosDate")]
        [JsonPropertyName("biosDate")]
        public string BiosDate { get; set; }

        /// <summary>The BIOS family the update applies to.</summary>
        [XmlElement(ElementName = "IsApplicable")]
        [JsonProperty("isApplicable")]
        [JsonPropertyName("isApplicable")]
        public Applicability IsApplicable { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()}, BiosDate: {BiosDate}, Family: {IsApplicable?.Bios?.Family}";
        }

        public bool Equals(BiosUpdateInfo other)
        {
            return base.Equals(other)
                   && string.Equals(BiosDate, other.BiosDate, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(IsApplicable?.Bios?.Family, other.IsApplicable?.Bios?.Family, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is BiosUpdateInfo other && obj.GetType() == GetType() && Equals(other);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(base.GetHashCode());
            hashCode.Add(BiosDate ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(IsApplicable?.Bios?.Family ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        /// <summary>The IsApplicable element: the BIOS the update applies to.</summary>
        [Serializable]
        public class Applicability
        {
            [XmlElement(ElementName = "BIOS")]
            [JsonProperty("bios")]
            [JsonPropertyName("bios")]
            public BiosFamily Bios { get; set; }
        }

        /// <summary>The BIOS element of IsApplicable.</summary>
        [Serializable]
        public class BiosFamily
        {
            [XmlAttribute(AttributeName = "Family")]
            [JsonProperty("family")]
            [JsonPropertyName("family")]
            public string Family { get; set; }
        }
    }
}
