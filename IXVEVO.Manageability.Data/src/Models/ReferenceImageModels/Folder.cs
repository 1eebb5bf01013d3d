/*
 * Describes one folder of a reference image as a path plus the versioned files under it, named for
 * XML and both JSON libraries. Ordering uses only the path, compared case-insensitively. Equality
 * also requires the file lists to match item by item through FolderFile's own equality. Hashing
 * mixes the path with each file's hash in list order, so it reads the same data that equality
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using JsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;
using Newtonsoft.Json;


namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [XmlRoot(ElementName = "Folder")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class Folder : IEquatable<Folder>, IComparable<Folder>, IComparable
    {
        [XmlElement(ElementName = "Path")]
        [JsonProperty("path")]
        [global::System.Text.Json.Serialization.JsonPropertyName("path")]
        public string Path { get; set; }
        /// <summary>
        /// Each repeated File element directly under Folder becomes one list item.
        /// </summary>
        [XmlElement(ElementName = "File")]
        [JsonProperty("file")]
        [global::System.Text.Json.Serialization.JsonPropertyName("file")]
        public List<FolderFile> Files { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"Path: {Path}, Files: {Files?.Count}";
        }

        protected string DebuggerDisplay => $"Folder - {ToString()}";

        public int CompareTo(object obj)
        {
            // Any folder sorts after null; an argument of another type throws below.
            if (ReferenceEquals(null, obj)) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            if (!(obj is Folder folder))
                throw new ArgumentException("Object must be of type Folder");

            return CompareTo(folder);
        }

        public int CompareTo(Folder other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            // Files take no part in ordering, so two folders with the same path compare as 0 even
            // when Equals says they differ. "C:\Data" and "c:\data" also tie.
            return string.Compare(Path, other.Path, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Files is compared in list order. A null Files equals only a null Files.
        /// </summary>
        public bool Equals(Folder other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase)
                && (ReferenceEquals(Files, other.Files) || (Files != null && other.Files != null && Files.SequenceEqual(other.Files)));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An instance of a derived type never equals a plain Folder, because the runtime types
            // must match exactly.
            return obj.GetType() == GetType() && Equals((Folder)obj);
        }

        /// <summary>
        /// Files is hashed by its contents in list order, matching the equality check.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(Path, StringComparer.OrdinalIgnoreCase);
            // A null list adds nothing, so it hashes like an empty list even though Equals keeps
            // the two apart.
            if (Files != null)
                foreach (var file in Files)
                    hashCode.Add(file);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(Folder left, Folder right)
        {
            // The static object.Equals returns true for two nulls and false for one, then calls
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(Folder left, Folder right)
        {
            return !Equals(left, right);
        }
    }
}
