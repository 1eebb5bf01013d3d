/*
 * Keeps security key/value pairs by key, first value winning, and offers lookups by exact key or
 * by the EntryME_PCR0 and FullME_PCR0 key prefixes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Common.Utilities;

namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class Security : IEnumerable<KeyValuePair<string, string>> {
		public const string EntryME_PCR0 = "EntryME_PCR0";
		public const string FullME_PCR0 = "FullME_PCR0";

		private readonly Dictionary<string, string> _pCRDictionary = new Dictionary<string, string>();

		public void Parse(IEnumerable<(string Key, string Value)> keyValues) {
			foreach (var kvPair in keyValues) {
				// Duplicate keys keep their first value; later ones are dropped silently.
				if (!_pCRDictionary.ContainsKey(kvPair.Key)) {
					_pCRDictionary.Add(kvPair.Key, kvPair.Value);
				}
			}
		}

		public string[] GetKeys() {
			return !_pCRDictionary.IsNotNull() ? new string[0] : _pCRDictionary.Keys.ToArray();
		}

		public KeyValuePair<string, string>[] GetEntryMePairs() {
			if (_pCRDictionary == null || _pCRDictionary.Count < 1) {
				return new KeyValuePair<string, string>[0];
			}

			// Prefix match, so keys such as EntryME_PCR0_1 and EntryME_PCR0_2 are all returned;
			// FullME keys never match this prefix.
			return _pCRDictionary.Where(x => x.Key.StartsWith(EntryME_PCR0)).ToArray();
		}

		public KeyValuePair<string, string>[] GetFullMePairs() {
			if (_pCRDictionary == null || _pCRDictionary.Count < 1) {
				return new KeyValuePair<string, string>[0];
			}

			return _pCRDictionary.Where(x => x.Key.StartsWith(FullME_PCR0)).ToArray();
		}

		public string this[string key] {
			get {
				if (!_pCRDictionary.ContainsKey(key)) {
					// A missing key yields an empty string instead of throwing, so callers cannot
					// tell it from a stored empty value.
					return string.Empty;
				}
				return _pCRDictionary[key];
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return _pCRDictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return _pCRDictionary.GetEnumerator();
		}
	}
}
