using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// One BIOS setting of a reference image: its name and value, and the path and class it is
    /// listed under. Equality ignores case on every field.
    /// </summary>
    [XmlRoot("BIOSSetting")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class BiosSetting : IEquatable<BiosSetting>
    {
        [XmlElement("Name")]
        [JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }
        [XmlElement("Value")]
        [JsonProperty("value")]
        [global::System.Text.Json.Serialization.JsonPropertyName("value")]
        public string Value { get; set; }
        [XmlElement("Path")]
        [JsonProperty("path")]
        [global::System.Text.Json.Serialization.JsonPropertyName("path")]
        public string Path { get; set; }
        [XmlElement("Class")]
        [JsonProperty("class")]
        [global::System.Text.Json.Serialization.JsonPropertyName("class")]
        public string Class { get; set; }

        public override string ToString()
        {
            return $"Name: {Name}, " +
                   $"Value: {Value}, " +
                   $"Path: {Path}, " +
                   $"Class: {Class}";
        }

        private string DebuggerDisplay => $"BiosSetting - {ToString()}";

        public bool Equals(BiosSetting other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase) && string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase) && string.Equals(Class, other.Class, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((BiosSetting)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(Name ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Value ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Path ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Class ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(BiosSetting left, BiosSetting right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(BiosSetting left, BiosSetting right)
        {
            return !Equals(left, right);
        }
    }
}
