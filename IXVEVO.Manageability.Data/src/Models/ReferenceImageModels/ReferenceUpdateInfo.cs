/*
 * Models one solution reference by its SoftPaq id, read from the IdRef XML attribute or the idRef
 * JSON property. It gives that reference value equality on the id alone, ignoring case, with a
 * hash code built from the same comparison.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Represents the update information for a Solution
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "UpdateInfo")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class ReferenceUpdateInfo : IEquatable<ReferenceUpdateInfo>
    {
        /// <summary>
        /// SoftPaq id for the solution
        /// </summary>
        [XmlAttribute(AttributeName = "IdRef")]
        [JsonProperty("idRef")]
        [JsonPropertyName("idRef")]
        public string SoftpaqId { get; set; }

        protected string DebuggerDisplay => $"ReferenceUpdateInfo: {this}";

        public override string ToString()
        {
            return $"SoftpaqId: {SoftpaqId}";
        }

        /// <summary>
        /// Two instances are equal only when their ids match ignoring case, so "Sp123" equals
        /// "SP123"; two null ids also count as equal.
        /// </summary>
        public bool Equals(ReferenceUpdateInfo other) {
            if (other is null) {
                return false;
            }
            return ReferenceEquals(this, other) || string.Equals(SoftpaqId, other.SoftpaqId, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return obj.GetType() == GetType() && Equals((ReferenceUpdateInfo) obj);
        }

        /// <summary>
        /// Uses the same case-insensitive comparer as Equals, so ids that differ only in case hash
        /// alike; when IsNotNull fails for the id, the hash is 0.
        /// </summary>
        public override int GetHashCode() {
            if (!SoftpaqId.IsNotNull()) {
                return 0;
            }
            return StringComparer.OrdinalIgnoreCase.GetHashCode(SoftpaqId);
        }

        public static bool operator ==(ReferenceUpdateInfo left, ReferenceUpdateInfo right) => Equals(left, right);

        public static bool operator !=(ReferenceUpdateInfo left, ReferenceUpdateInfo right) => !Equals(left, right);
    }
}
