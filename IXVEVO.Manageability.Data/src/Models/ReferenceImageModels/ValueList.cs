/*
 * A list of strings written as repeated Value elements directly under the root, with a Count
 * attribute kept as text. Count is never checked against the list, so the two can disagree.
 * ToString prints both, which makes a mismatch easy to spot.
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
	/// <summary>ValueList Class.</summary>
	[Serializable]
	[XmlRoot(ElementName = "ValueList")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public class ValueList : IEquatable<ValueList>
	{
		#region Properties

		/// <summary>Gets or sets the Values.</summary>
		[XmlElement(ElementName = "Value")]
		[JsonProperty("value")]
		[JsonPropertyName("value")]
		public List<string> Values { get; set; }

		/// <summary>Gets or sets the Count.</summary>
		/// <value>The count.</value>
		[XmlAttribute(AttributeName = "Count")]
		[JsonProperty("count")]
		[JsonPropertyName("count")]
		public string Count { get; set; }

		#endregion

		#region Methods

		protected string DebuggerDisplay => "ValueList - " + ToString();

		public override string ToString()
		{
			// The first number is the real list size, blank when the list is null; the second is
			// the stored Count text.
			return $"Values: {Values?.Count}, Count: {Count}";
		}


		#endregion

		#region Overrides

		public bool Equals(ValueList other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			// Values are compared in order with the default case-sensitive string equality, so "A"
			// and "a" differ. Count, by contrast, is compared ignoring case.
			return (Values == other.Values || (Values != null && other.Values != null && Values.SequenceEqual(other.Values)))
			       && string.Equals(Count, other.Count, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			return obj.GetType() == GetType() && Equals((ValueList)obj);
		}

		public override int GetHashCode()
		{
			var hashCode = new HashCode();
			// Values are hashed with the default case-sensitive string hash, which fits the
			// case-sensitive SequenceEqual above. A null list is hashed as an empty one.
			foreach (var value in Values ?? Enumerable.Empty<string>())
				hashCode.Add(value);
			hashCode.Add(Count ?? string.Empty, StringComparer.OrdinalIgnoreCase);
			return hashCode.ToHashCode();
		}

		public static bool operator ==(ValueList left, ValueList right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(ValueList left, ValueList right)
		{
			return !Equals(left, right);
		}

		#endregion
	}
}
