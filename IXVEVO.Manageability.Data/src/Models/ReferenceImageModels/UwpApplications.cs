/*
 * Groups an OEM ID and an SCM ID with a list of UWP applications. Because the list carries
 * XmlElement rather than XmlArray, each app is written as a UWPApp element directly under the
 * root, with no wrapper. Equality compares the IDs without regard to case and the apps in order
 * through UwpApplication.Equals, which ignores each app's Solutions. GetHashCode mirrors those
 * same parts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
	/// <summary>UWPApps Class.</summary>
	[Serializable]
	[XmlRoot(ElementName = "UWPApps")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public class UwpApplications : IEquatable<UwpApplications>
	{
		#region Properties

		/// <summary>Gets or sets the OEM ID.</summary>
		[XmlElement(ElementName = "OEMID")]
		[JsonProperty("oemId")]
		[JsonPropertyName("oemId")]
		public string OemId { get; set; }

		/// <summary>Gets or sets the SCM ID.</summary>
		[XmlElement(ElementName = "SCMID")]
		[JsonProperty("scmId")]
		[JsonPropertyName("scmId")]
		public string ScmId { get; set; }

		/// <summary>Gets or sets the List of UWP Apps.</summary>
		[XmlElement(ElementName = "UWPApp")]
		[JsonProperty("uwpApp")]
		[JsonPropertyName("uwpApp")]
		public List<UwpApplication> UwpApps { get; set; }
		#endregion

		#region Methods
		protected string DebuggerDisplay => "UwpApplications - " + ToString();

		public override string ToString()
		{
			// The null-conditional leaves the count blank when UwpApps is null, instead of
			// printing 0.
			return $"OemId: {OemId}, ScmId: {ScmId}, UwpApps: {UwpApps?.Count}";
		}
		#endregion

		#region Overrides

		public bool Equals(UwpApplications other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			// List order matters, so the same apps in a different order are unequal. A null list
			// and an empty list are also unequal.
			return string.Equals(OemId, other.OemId, StringComparison.OrdinalIgnoreCase)
			       && string.Equals(ScmId, other.ScmId, StringComparison.OrdinalIgnoreCase)
			       && (UwpApps == other.UwpApps || (UwpApps != null && other.UwpApps != null && UwpApps.SequenceEqual(other.UwpApps)));

		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// The exact type check keeps derived instances from equalling a plain UwpApplications.
			return obj.GetType() == GetType() && Equals((UwpApplications)obj);
		}

		public override int GetHashCode()
		{
			var hashCode = new HashCode();
			hashCode.Add(OemId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
			hashCode.Add(ScmId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
			// Each app's hash is added in list order, matching the ordered comparison in Equals. A
			// null list adds nothing.
			if (UwpApps != null)
				foreach (var app in UwpApps)
					hashCode.Add(app);

			return hashCode.ToHashCode();
		}

		public static bool operator ==(UwpApplications left, UwpApplications right)
		{
			// Goes through static object.Equals, so two null references compare equal.
			return Equals(left, right);
		}

		public static bool operator !=(UwpApplications left, UwpApplications right)
		{
			return !Equals(left, right);
		}
		#endregion
	}
}
