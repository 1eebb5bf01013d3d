/*
 * Describes one operating system entry of a platform list, mapped to XML (an OS element with
 * attributes and child elements) and to camel-case JSON. Equality compares the nine string fields
 * case-insensitively by ordinal and the product name list through ItemsEqual. GetHashCode folds
 * the same fields with the same comparer so equal instances hash alike, and the operators and
 * debugger view go through these overrides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Newtonsoft.Json;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.PlatformListModels
{
	[Serializable]
	[XmlRoot(ElementName = "OS")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public class PlatformOs : IEquatable<PlatformOs>
	{
		[XmlElement(ElementName = "OSVersion")]
		[JsonProperty("osVersion")]
		public string OsVersion { get; set; }

		[XmlElement(ElementName = "OSArchitecture")]
		[JsonProperty("osArchitecture")]
		public string OsArchitecture { get; set; }

		[XmlElement(ElementName = "OSDescription")]
		[JsonProperty("osDescription")]
		public string OsDescription { get; set; }

		[XmlElement(ElementName = "OSFromCapture")]
		[JsonProperty("osFromCapture")]
		public string OsFromCapture { get; set; }

		[XmlElement(ElementName = "OSReleaseId")]
		[JsonProperty("osReleaseId")]
		public string OsReleaseId { get; set; }

		[XmlElement(ElementName = "OSReleaseIdDisplay")]
		[JsonProperty("osReleaseIdDisplay")]
		public string OsReleaseIdDisplay { get; set; }

		/// <summary>
		/// Id and the two date fields are written as attributes of the OS element; the dates stay
		/// raw strings, so equality compares their text, not the moment they name.
		/// </summary>
		[XmlAttribute(AttributeName = "Id")]
		[JsonProperty("id")]
		public string Id { get; set; }

		[XmlAttribute(AttributeName = "DateAdded")]
		[JsonProperty("dateAdded")]
		public string DateAdded { get; set; }

		[XmlAttribute(AttributeName = "DateLastModifiedFromXML")]
		[JsonProperty("dateLastModifiedFromXml")]
		public string DateLastModifiedFromXml { get; set; }

		/// <summary>
		/// Serialized as a SupportedProductNames wrapper element holding one Id child per name.
		/// </summary>
		[XmlArray(ElementName = "SupportedProductNames")]
		[XmlArrayItem(ElementName = "Id")]
		[JsonProperty("supportedProductNames")]
		public List<string> SupportedProductNames { get; set; }

		public bool Equals(PlatformOs other)
		{
			// A null argument is never equal, and the same instance short-circuits before any
			// field is compared.
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// OrdinalIgnoreCase makes "x64" equal "X64"; two nulls are equal, but null never
			// equals an empty string.
			return string.Equals(OsVersion, other.OsVersion, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(OsArchitecture, other.OsArchitecture, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(OsDescription, other.OsDescription, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(OsFromCapture, other.OsFromCapture, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(OsReleaseId, other.OsReleaseId, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(OsReleaseIdDisplay, other.OsReleaseIdDisplay, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(DateAdded, other.DateAdded, StringComparison.OrdinalIgnoreCase) 
			       && string.Equals(DateLastModifiedFromXml, other.DateLastModifiedFromXml, StringComparison.OrdinalIgnoreCase) 
			       && SupportedProductNames.ItemsEqual(other.SupportedProductNames, StringComparer.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Requiring the exact runtime type keeps a derived instance from equaling a plain
			// PlatformOs, so equality stays symmetric.
			if (obj.GetType() != GetType()) return false;
			return Equals((PlatformOs)obj);
		}

		public override int GetHashCode()
		{
			var hash = new HashCode();
			// Null fields are hashed as empty strings with the comparer Equals uses, so instances
			// differing only in letter case get the same hash.
			hash.Add(OsVersion ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(OsArchitecture ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(OsDescription ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(OsFromCapture ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(OsReleaseId ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(OsReleaseIdDisplay ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(Id ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(DateAdded ?? "", StringComparer.OrdinalIgnoreCase);
			hash.Add(DateLastModifiedFromXml ?? "", StringComparer.OrdinalIgnoreCase);
			// Names are added in list order; a null list adds nothing.
			if (SupportedProductNames != null)
			{
				foreach (var name in SupportedProductNames)
				{
					hash.Add(name, StringComparer.OrdinalIgnoreCase);
				}
			}
			return hash.ToHashCode();
		}

		public static bool operator ==(PlatformOs left, PlatformOs right)
		{
			// This calls the static object.Equals, which is true for two nulls, false when only
			// one is null, and otherwise calls the Equals(object) override.
			return Equals(left, right);
		}

		public static bool operator !=(PlatformOs left, PlatformOs right)
		{
			return !Equals(left, right);
		}

		public override string ToString()
		{
			return $"Id: {Id}, Desc: {OsDescription}, Architecture: {OsArchitecture}, Version: {OsVersion}";
		}

		/// <summary>
		/// The nq in the DebuggerDisplay attribute makes the debugger show this text without
		/// quotes.
		/// </summary>
		private string DebuggerDisplay => "PlatformOs - " + ToString();
	}
}
