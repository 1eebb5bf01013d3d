/*
 * Describes one UWP application, together with a list of ReferenceUpdateInfo solutions written
 * under a Solutions wrapper, each as an UpdateInfo element. Ordering uses DisplayName only.
 * Equality and hashing use the six scalar properties and leave Solutions out, so two apps with
 * different solution lists still compare equal. String comparisons ignore case throughout, and
 * ShouldSerializeSolutions drops the wrapper when there is nothing to write.
 */
using IXVEVO.Manageability.Data.ComplexDataClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
	/// <summary>UWPApp Class.</summary>
	[Serializable]
	[XmlRoot(ElementName = "UWPApp")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class UwpApplication : IEquatable<UwpApplication>, IComparable<UwpApplication>, IComparable
    {
        #region Properties

		/// <summary>Gets or sets the Name (AUMID).</summary>
		[XmlElement(ElementName = "Name")]
		[JsonProperty("name")]
		[JsonPropertyName("name")]
		public string Name { get; set; }

	    /// <summary>Gets or sets the FullName.</summary>
		[XmlElement(ElementName = "FullName")]
		[JsonProperty("fullName")]
		[JsonPropertyName("fullName")]
		public string FullName { get; set; }

		/// <summary>Gets or sets the Version.</summary>
		[XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public SerializableVersion Version { get; set; }

		/// <summary>Gets or sets the PublisherId.</summary>
		[XmlElement(ElementName = "PublisherId")]
        [JsonProperty("publisherId")]
        [JsonPropertyName("publisherId")]
        public string PublisherId { get; set; }

		/// <summary>Gets or sets the DisplayName.</summary>
		[XmlElement(ElementName = "DisplayName")]
        [JsonProperty("displayName")]
        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }

		/// <summary>Gets or sets the PublisherDisplayName.</summary>
		[XmlElement(ElementName = "PublisherDisplayName")]
        [JsonProperty("publisherDisplayName")]
        [JsonPropertyName("publisherDisplayName")]
        public string PublisherDisplayName { get; set; }

		/// <summary>Gets or sets the Updates.</summary>
		[XmlArray(ElementName = "Solutions")]
		[XmlArrayItem(ElementName = "UpdateInfo")]
		[JsonProperty("solutions")]
		[JsonPropertyName("solutions")]
		public List<ReferenceUpdateInfo> Solutions { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Read by the debugger via the DebuggerDisplay attribute; nq removes the quotes around the
		/// text.
		/// </summary>
		protected string DebuggerDisplay => "UwpApplication: " + ToString();

        public override string ToString()
        {
            // Version is formatted through its own ToString, and a null Name or Version prints as
            // empty text.
            return $"Name: {Name}, Version: {Version}";
        }
        #endregion

        #region Comparable Members
        /// <summary>
        /// Non-generic overload: a null argument sorts before this instance, and an argument of any
        /// other type throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (ReferenceEquals(this, obj)) return 0;

            var other = obj as UwpApplication;
            if (other == null)
                throw new ArgumentException("Object must be of type UwpApplication");
            return CompareTo(other);
        }

        /// <summary>
        /// Sorts by DisplayName alone, ordinal and case-insensitive, with a null DisplayName placed
        /// first. Two apps with the same DisplayName but different Versions compare as 0 while
        /// Equals returns false.
        /// </summary>
        public int CompareTo(UwpApplication other)
        {
            if (ReferenceEquals(this, other))
                return 0;
            // ReSharper disable once UseNullPropagation
            if (other == null)
                return 1;
            return string.Compare(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Overrides
		public bool Equals(UwpApplication other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			// Solutions are not compared. Version goes through static object.Equals, so two null
			// Versions count as equal.
			return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
				   && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase)
				   && Equals(Version, other.Version)
				   && string.Equals(PublisherId, other.PublisherId, StringComparison.OrdinalIgnoreCase)
				   && string.Equals(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase)
				   && string.Equals(PublisherDisplayName, other.PublisherDisplayName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// An exact runtime type match is required, so derived instances never equal a plain
		/// UwpApplication.
		/// </summary>
		public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return obj.GetType() == GetType() && Equals((UwpApplication)obj);
        }

        /// <summary>
        /// Hashes the same six properties as Equals, with case-insensitive string hashing and null
        /// turned into an empty string. Solutions are left out so that equal apps keep equal
        /// hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(Name ?? string.Empty, StringComparer.OrdinalIgnoreCase);
			hashCode.Add(FullName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
			hashCode.Add(Version ?? string.Empty);
			hashCode.Add(PublisherId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DisplayName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(PublisherDisplayName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
			return hashCode.ToHashCode();
        }

        /// <summary>
        /// static object.Equals handles null on either side before reaching the virtual Equals.
        /// </summary>
        public static bool operator ==(UwpApplication left, UwpApplication right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UwpApplication left, UwpApplication right)
        {
            return !Equals(left, right);
        }
        #endregion

		#region Serialization Methods for Updates
		/// <summary>Method to exclude the empty Updates from ReferenceImage Serialization.</summary>
		/// <returns>True if not empty, False otherwise.</returns>
		public bool ShouldSerializeSolutions()
		{
			// Honoured by XmlSerializer and Json.NET. A null or empty list gives false, so no
			// empty Solutions wrapper is written.
			return Solutions?.Any() == true;
		}
		#endregion
	}
}
