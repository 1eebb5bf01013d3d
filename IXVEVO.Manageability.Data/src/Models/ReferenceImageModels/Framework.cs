/*
 * Holds a framework's Version, ServicePack and Release for XML and JSON, and gives it value
 * equality, hashing and ordering. The typed CompareTo orders by Version, then ServicePack, then
 * Release. Both text fields are compared ordinally, ignoring case. The object overloads and the ==
 * and != operators all route into the typed Equals and CompareTo.
 */
using IXVEVO.Manageability.Data.ComplexDataClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Framework")]
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    public class Framework : IEquatable<Framework>, IComparable<Framework>, IComparable
    {
        [XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public SerializableVersion Version { get; set; }
        [XmlElement(ElementName = "SP")]
        [JsonProperty("servicePack")]
        [JsonPropertyName("servicePack")]
        public string ServicePack { get; set; }
        [XmlElement(ElementName = "Release")]
        [JsonProperty("release")]
        [JsonPropertyName("release")]
        public string Release { get; set; }
        /// <inheritdoc />
        protected string DebuggerDisplay => $"Framework - {ToString()}";
        /// <inheritdoc />
        public override string ToString() => $"Version: {Version}, ServicePack: {ServicePack}, Release: {Release}";
        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // A null argument sorts before this instance. An argument that is not a Framework
            // throws ArgumentException instead of returning an order.
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            return obj is Framework item ? CompareTo(item) : throw new ArgumentException($"Object must be of type {nameof(Framework)}");
        }
        /// <inheritdoc />
        public int CompareTo(Framework other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            // Version decides first, through the default comparer, which puts a null Version
            // before any non-null one. ServicePack and Release only break ties.
            int checkVersion = Comparer<SerializableVersion>.Default.Compare(this.Version, other.Version);
            if (checkVersion != 0) return checkVersion;
            // Comparison is ordinal and ignores case, so "SP1" and "sp1" tie, and a null string
            // sorts before any non-null one.
            int checkServicePack = String.Compare(this.ServicePack, other.ServicePack, StringComparison.OrdinalIgnoreCase);
            if (checkServicePack != 0) return checkServicePack;
            return String.Compare(this.Release, other.Release, StringComparison.OrdinalIgnoreCase);
        }
        /// <inheritdoc />
        public bool Equals(Framework other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(Version, other.Version)
                   && String.Equals(ServicePack, other.ServicePack, StringComparison.OrdinalIgnoreCase)
                   && String.Equals(Release, other.Release, StringComparison.OrdinalIgnoreCase);
        }
        public override bool Equals(object? obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // This is an exact runtime type check, so an instance of a class derived from
            // Framework never equals a plain Framework here or through == and !=.
            return obj.GetType() == GetType() && Equals((Framework)obj);
        }
        /// <inheritdoc />
        public override int GetHashCode()
        {
            HashCode hashAssembler = new HashCode();

            // Null members are hashed as the empty string. The text members use the same
            // case-insensitive comparer as Equals, so instances that Equals treats as equal hash
            // alike.
            hashAssembler.Add(this.Version ?? String.Empty);
            hashAssembler.Add(this.ServicePack ?? String.Empty, StringComparer.OrdinalIgnoreCase);
            hashAssembler.Add(this.Release ?? String.Empty, StringComparer.OrdinalIgnoreCase);

            return hashAssembler.ToHashCode();
        }
        /// <summary>
        /// Static object.Equals returns true for two nulls and false when only one side is null.
        /// Otherwise it calls the virtual Equals(object), so the exact-type check applies here too.
        /// </summary>
        public static bool operator ==(Framework left, Framework right) => Equals(left, right);

        public static bool operator !=(Framework left, Framework right) => !Equals(left, right);
    }
}
