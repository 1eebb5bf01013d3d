/*
 * Records a file's name, directory, version and OS as four strings, serialized under matching
 * names to XML and to both JSON libraries. It offers equality but no ordering. Equals checks all
 * four fields ignoring case, and the hash is built from the same four fields with the same
 * comparer. The == and != operators reach Equals through object.Equals, which needs matching
 * runtime types.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using JsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// A file's name, directory, version and OS, all held as strings. Equality ignores case on
    /// every field.
    /// </summary>
    [XmlRoot("FileDetail")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class FileDetail : IEquatable<FileDetail>
    {
        [XmlElement("FileName")]
        [JsonProperty("fileName")]
        [global::System.Text.Json.Serialization.JsonPropertyName("fileName")]
        public string FileName { get; set; }
        [XmlElement("Directory")]
        [JsonProperty("directory")]
        [global::System.Text.Json.Serialization.JsonPropertyName("directory")]
        public string Directory { get; set; }
        /// <summary>
        /// Version is a plain string here, unlike the SerializableVersion used elsewhere, so "1.0"
        /// and "1.0.0" are different values.
        /// </summary>
        [XmlElement("Version")]
        [JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public string Version { get; set; }
        [XmlElement("OS")]
        [JsonProperty("os")]
        [global::System.Text.Json.Serialization.JsonPropertyName("os")]
        public string Os { get; set; }

        public override string ToString()
        {
            // The text is built field by field and takes no part in equality or hashing.
            return $"FileName: {FileName}, " +
                   $"Directory: {Directory}, " +
                   $"Version: {Version}, " +
                   $"OS: {Os}";
        }

        private string DebuggerDisplay => $"FileDetail - {ToString()}";

        public bool Equals(FileDetail other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Each field is compared with OrdinalIgnoreCase, and two nulls count as equal, so an
            // instance with every field null equals another such instance; for example, "App.dll"
            // matches "app.DLL" when directory, version and OS also match ignoring case.
            return string.Equals(FileName, other.FileName, StringComparison.OrdinalIgnoreCase) && string.Equals(Directory, other.Directory, StringComparison.OrdinalIgnoreCase) && string.Equals(Version, other.Version, StringComparison.OrdinalIgnoreCase) && string.Equals(Os, other.Os, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so a subclass instance never equals a plain
            // FileDetail.
            return obj.GetType() == GetType() && Equals((FileDetail)obj);
        }

        /// <summary>
        /// The hash uses the same case-insensitive comparer as Equals, so values that differ only
        /// in case hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(FileName, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Directory, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Version, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Os, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(FileDetail left, FileDetail right)
        {
            // object.Equals returns true for two nulls and false when only one side is null, so
            // Equals(FileDetail) never receives a null argument from here.
            return Equals(left, right);
        }

        public static bool operator !=(FileDetail left, FileDetail right)
        {
            return !Equals(left, right);
        }
    }
}
