/*
 * Reads the supported country and language lists from the first keys starting with Countries and
 * Languages; either property stays null when no such key appears.
 */
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Common.Utilities;

namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class SupportedLanguages {
		public string[] Countries { get; private set; }

		public string[] Languages { get; private set; }

		public void Parse(IEnumerable<(string Key, string Value)> keyValues) {
			var kvArray = keyValues as (string Key, string Value)[] ?? keyValues.ToArray();
			var countries = kvArray.Where(kv => kv.Key.StartsWith("Countries")).Select(kv => kv.Value);
			var countriesArray = countries as string[] ?? countries.ToArray();
			if (countriesArray.Any()) {
				// Values are uppercased and split on commas, dropping empty items but not
				// trimming, so "us,gb,,fr" gives US, GB, FR.
				Countries = countriesArray.ElementAt(0).ToUpper().Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			}

			var languages = kvArray.Where(kv => kv.Key.StartsWith("Languages")).Select(kv => kv.Value);
			var languagesArray = languages as string[] ?? languages.ToArray();
			if (languagesArray.Any()) {
				Languages = languagesArray.ElementAt(0).ToUpper().Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			}
		}
	}
}
