/*
 * Keeps software titles keyed by language code as given in the pairs, first value winning, and
 * returns empty strings for missing languages.
 */
using System.Collections;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class SoftwareTitle : IEnumerable<KeyValuePair<string, string>> {
		private readonly Dictionary<string, string> _titles = new Dictionary<string, string>();
		public string this[string language] => !_titles.ContainsKey(language) ? string.Empty : _titles[language];

		/// <summary>
		/// Converts to the US title, or an empty string when none exists; a null instance converts
		/// to null.
		/// </summary>
		public static implicit operator string(SoftwareTitle self)
		{
			return self?.ToString();
		}

		public override string ToString()
		{
			return !_titles.TryGetValue("US", out var title) ? string.Empty : title;
		}

		public void Parse(IEnumerable<(string Key, string Value)> keyValues) {
			foreach (var kvPair in keyValues) {
				if (!_titles.ContainsKey(kvPair.Key)) {
					_titles.Add(kvPair.Key, kvPair.Value);
				}
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return _titles.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return _titles.GetEnumerator();
		}
	}
}
