/*
 * Collects software descriptions per language from property names of the form
 * language.SoftwareDescription, with ToString and the string conversion giving the US text or an
 * empty string.
 */
using System.Collections;
using System.Collections.Generic;
using IXVEVO.Common.Utilities;

namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class SoftwareDescription : IEnumerable<KeyValuePair<string, string>> {
		private readonly Dictionary<string, string> _descriptions = new Dictionary<string, string>();
		public string this[string language] => !_descriptions.TryGetValue(language, out var descs) ? string.Empty : descs;

		public void Parse(string propName, string[] content) {
			// "US.SoftwareDescription" yields language US; names whose second part is not
			// SoftwareDescription are ignored.
			var split = propName.Split(new []{"."}, System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length > 1 && split[1].EqualsIgnoreCase("SoftwareDescription")) {
				var language = split[0];
				// Lines are rejoined with newlines and trimmed, so ["First", "Second "] becomes
				// "First\nSecond"; the first description per language wins.
				var desc = content == null ? string.Empty : string.Join("\n", content).Trim();

				if (!_descriptions.ContainsKey(language)) {
					_descriptions.Add(language, desc);
				}
			}
		}

		public static implicit operator string(SoftwareDescription self) {
			return self?.ToString();
		}

		public override string ToString() {
			return !_descriptions.TryGetValue("US", out var desc) ? string.Empty : desc;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
			return _descriptions.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return _descriptions.GetEnumerator();
		}
	}
}
