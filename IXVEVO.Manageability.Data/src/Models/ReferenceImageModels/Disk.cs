/*
 * Models one disk of a reference image as six identity and layout strings plus a list of
 * partitions. XML element names and Newtonsoft and System.Text.Json property names are all
 * declared, so the three serializers share one shape. Ordering walks the six strings in a fixed
 * order using case-insensitive ordinal comparison. Equality reads the same strings plus the
 * partition list. Hashing mixes the strings case-insensitively with only the partition count. The
 * == and != operators route through equality, so they agree with Equals, including for nulls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using JsonIgnore=System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [XmlRoot(ElementName = "Disk")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class Disk : IEquatable<Disk>, IComparable<Disk>, IComparable
    {
        [XmlElement(ElementName = "ModelNumber")]
        [JsonProperty("modelNumber")]
        [global::System.Text.Json.Serialization.JsonPropertyName("modelNumber")]
        public string ModelNumber { get; set; }
        [XmlElement(ElementName = "SerialNumber")]
        [JsonProperty("serialNumber")]
        [global::System.Text.Json.Serialization.JsonPropertyName("serialNumber")]
        public string SerialNumber { get; set; }
        [XmlElement(ElementName = "FirmwareRevision")]
        [JsonProperty("firmwareRevision")]
        [global::System.Text.Json.Serialization.JsonPropertyName("firmwareRevision")]
        public string FirmwareRevision { get; set; }
        [XmlElement(ElementName = "Trim")]
        [JsonProperty("trim")]
        [global::System.Text.Json.Serialization.JsonPropertyName("trim")]
        public string Trim { get; set; }
        [XmlElement("PartitionStyle")]
        [JsonProperty("partitionStyle")]
        [global::System.Text.Json.Serialization.JsonPropertyName("partitionStyle")]
        public string PartitionStyle { get; set; }
        /// <summary>
        /// Size is held as text, so ordering, equality and hashing all treat it as a string rather
        /// than a number.
        /// </summary>
        [XmlElement("Size")]
        [JsonProperty("size")]
        [global::System.Text.Json.Serialization.JsonPropertyName("size")]
        public string Size { get; set; }
        /// <summary>
        /// Because XmlElement sits on a list, each repeated Partition element directly under Disk
        /// becomes one item, with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "Partition")]
        [JsonProperty("partition")]
        [global::System.Text.Json.Serialization.JsonPropertyName("partition")]
        public List<Partition> Partitions { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // A null list makes Partitions?.Count null, which interpolates as empty text, giving
            // "Partitions: ".
            return $"ModelNumber: {ModelNumber}, PartitionStyle: {PartitionStyle}, Size: {Size}, Partitions: {Partitions?.Count}";
        }

        /// <summary>
        /// Read by the DebuggerDisplay attribute, whose nq specifier drops the surrounding quotes.
        /// </summary>
        protected string DebuggerDisplay => $"Disk - {ToString()}";

        public int CompareTo(object obj)
        {
            // Any disk sorts after null, as IComparable requires.
            if (ReferenceEquals(null, obj)) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            // An argument of any other type throws instead of producing an order.
            if (!(obj is Disk disk))
                throw new ArgumentException("Object must be of type Disk");

            return CompareTo(disk);
        }

        public int CompareTo(Disk other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            // The fields decide in this sequence and the first nonzero result wins. For example,
            // ModelNumber "ABC" against "abc" ties, so SerialNumber decides.
            var modelNumberComparison =
                string.Compare(ModelNumber, other.ModelNumber, StringComparison.OrdinalIgnoreCase);
            if (modelNumberComparison != 0) return modelNumberComparison;
            var serialNumberComparison =
                string.Compare(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase);
            if (serialNumberComparison != 0) return serialNumberComparison;
            var firmwareRevisionComparison =
                string.Compare(FirmwareRevision, other.FirmwareRevision, StringComparison.OrdinalIgnoreCase);
            if (firmwareRevisionComparison != 0) return firmwareRevisionComparison;
            var trimComparison = string.Compare(Trim, other.Trim, StringComparison.OrdinalIgnoreCase);
            if (trimComparison != 0) return trimComparison;
            var partitionStyleComparison =
                string.Compare(PartitionStyle, other.PartitionStyle, StringComparison.OrdinalIgnoreCase);
            if (partitionStyleComparison != 0) return partitionStyleComparison;
            // Size compares as text, so "100" sorts before "20" because '1' precedes '2', and null
            // sorts before any string. Partitions take no part in ordering, so CompareTo can
            // return 0 for two disks that Equals calls unequal.
            return string.Compare(Size, other.Size, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Partitions is compared in list order, so the same partitions in a different order make
        /// the disks unequal. A null Partitions equals only another null Partitions.
        /// </summary>
        public bool Equals(Disk other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return
                string.Equals(ModelNumber, other.ModelNumber, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(SerialNumber, other.SerialNumber, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(FirmwareRevision, other.FirmwareRevision, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Trim, other.Trim, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(PartitionStyle, other.PartitionStyle, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Size, other.Size, StringComparison.OrdinalIgnoreCase) &&
                (ReferenceEquals(Partitions, other.Partitions) ||
                 (Partitions != null && other.Partitions != null && Partitions.SequenceEqual(other.Partitions)));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check means an instance of a type derived from Disk never equals a
            // plain Disk that holds the same values.
            return obj.GetType() == GetType() && Equals((Disk)obj);
        }

        /// <summary>
        /// Only the partition count is added, so two equal disks holding separate list instances
        /// hash alike. Equal disks land in the same bucket of a hash set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(ModelNumber, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SerialNumber, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(FirmwareRevision, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Trim, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(PartitionStyle, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Size, StringComparer.OrdinalIgnoreCase);
            // A null list and an empty list both feed 0 here, so they share a hash even though
            // Equals keeps them apart.
            hashCode.Add(Partitions?.Count);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(Disk left, Disk right)
        {
            // The static object.Equals returns true for two nulls and false for one null;
            // otherwise it calls the virtual Equals above.
            return Equals(left, right);
        }

        public static bool operator !=(Disk left, Disk right)
        {
            return !Equals(left, right);
        }
    }
}
