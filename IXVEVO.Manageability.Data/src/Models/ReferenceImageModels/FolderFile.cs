/*
 * Represents one file inside a Folder as a sub-path string and a SerializableVersion, named for
 * XML and both JSON libraries. Ordering sorts by sub-path case-insensitively and breaks ties with
 * the default comparer for the version type. Equality and hashing read the same two fields, with
 * the sub-path ignoring case. Folder relies on this equality and hash when it compares and hashes
 * its file lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using System.Xml.Serialization;
using JsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [XmlRoot(ElementName = "File")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [Serializable]
    public class FolderFile : IEquatable<FolderFile>, IComparable<FolderFile>, IComparable
    {
        [XmlElement(ElementName = "SubPath")]
        [JsonProperty("subPath")]
        [global::System.Text.Json.Serialization.JsonPropertyName("subPath")]
        public string SubPath { get; set; }
        [XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public SerializableVersion Version { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"SubPath: {SubPath}, Version: {Version}";
        }

        protected string DebuggerDisplay => $"FolderFile - {ToString()}";

        public int CompareTo(object obj)
        {
            // Any file sorts after null; an argument of another type throws below.
            if (ReferenceEquals(null, obj)) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            if (!(obj is FolderFile folderFile))
                throw new ArgumentException("Object must be of type FolderFile");

            return CompareTo(folderFile);
        }

        public int CompareTo(FolderFile other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (ReferenceEquals(null, other)) return 1;
            var subPathComparison = string.Compare(SubPath, other.SubPath, StringComparison.OrdinalIgnoreCase);
            // The sub-path decides first. Only when sub-paths tie, e.g. "bin\app.exe" against
            // "BIN\APP.EXE", does the version comparison run.
            return subPathComparison != 0? subPathComparison : Comparer<SerializableVersion>.Default.Compare(Version, other.Version);
        }

        public bool Equals(FolderFile other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Static object.Equals on Version gives true when both are null and false when only
            // one is; otherwise it defers to the version's own Equals.
            return string.Equals(SubPath, other.SubPath, StringComparison.OrdinalIgnoreCase) && Equals(Version, other.Version);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An instance of a derived type never equals a plain FolderFile, because the runtime
            // types must match exactly.
            return obj.GetType() == GetType() && Equals((FolderFile)obj);
        }

        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // Hashing the sub-path ignoring case matches Equals, so "Readme.txt" and "README.TXT"
            // with equal versions hash the same.
            hashCode.Add(SubPath, StringComparer.OrdinalIgnoreCase);
            // A null Version adds 0 to the hash.
            hashCode.Add((SerializableVersion)Version);
            return hashCode.ToHashCode();
        }

        public static bool operator ==(FolderFile left, FolderFile right)
        {
            // The static object.Equals settles null cases before calling Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(FolderFile left, FolderFile right)
        {
            return !Equals(left, right);
        }
    }
}
