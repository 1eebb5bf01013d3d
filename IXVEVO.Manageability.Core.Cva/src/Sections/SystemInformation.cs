/*
 * Maps system IDs to model name lists by pairing each SysIdN key with the SysNameN key sharing its
 * suffix. Lookups by ID accept the value with or without a 0x prefix, while model checks scan
 * every list ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Common.Utilities;

namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class SystemInformation : IEnumerable<KeyValuePair<string, string[]>> {
		private readonly Dictionary<string, string[]> _systems = new Dictionary<string, string[]>();
		public string[] this[string sysId] {
			get {
				if (_systems == null || _systems.Count < 1 || string.IsNullOrEmpty(sysId)) {
					return new string[0];
				}

				// Adds the 0x prefix when missing, so "8549" and "0x8549" find the same entry; the
				// dictionary itself compares keys exactly, so the letter case of the stored value
				// matters.
				if (!sysId.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase)) {
					sysId = "0x" + sysId;
				}

				return !_systems.ContainsKey(sysId) ? new string[0] : _systems[sysId];
			}
		}

		public void Parse(IEnumerable<(string Key, string Value)> keyValues) {
			var kvs = keyValues as (string Key, string Value)[] ?? keyValues.ToArray();

			// For SysId1=0x8549 and SysName1="Model A, Model B", the entry becomes 0x8549 mapped
			// to ["Model A", "Model B"]; the SysName key match ignores case and names are trimmed.
			var sysKeyValues = 
				from kv in kvs
				where kv.Key.StartsWith("SysId")
				let sysIdNum = kv.Key.Substring("SysId".Length)
				select new {kv, sysIdNum}
				into a
				let modelNames = (from kv2 in kvs where kv2.Key.Equals("SysName" + a.sysIdNum, StringComparison.CurrentCultureIgnoreCase) select kv2.Value).FirstOrDefault()
				select new SystemKeyValue {SystemId = a.kv.Value,ModelNames = modelNames?.Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray()};
			foreach (var n in sysKeyValues.ToArray()) {
				// A repeated SysId value keeps its first entry, and a model list can
				// be null when no matching SysName exists.
				if (!_systems.ContainsKey(n.SystemId)) {
					_systems.Add(n.SystemId, n.ModelNames);
				}
			}
		}

		public bool SupportsSystemId(string sysId) {
			if (_systems == null || _systems.Count < 1 || string.IsNullOrEmpty(sysId)) {
				return false;
			}

			if (!sysId.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase)) {
				sysId = "0x" + sysId;
			}

			return _systems.ContainsAnyKey(new[] {sysId});
		}

		public bool SupportsModel(string modelName) {
			if (_systems == null || _systems.Count < 1 || string.IsNullOrEmpty(modelName)) {
				return false;
			}

			modelName = modelName.Trim();

			// Null model lists from SysIds without a SysName are skipped rather than throwing.
			return _systems.Any(kvp => kvp.Value != null && kvp.Value.Any(v => v.EqualsIgnoreCase(modelName)));
		}

		public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator() {
			return _systems.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return _systems.GetEnumerator();
		}

		/// <summary>
		/// Intermediate pair built by Parse's query before insertion.
		/// </summary>
		private class SystemKeyValue {
			public string SystemId { get; set; }
			public string[] ModelNames { get; set; }
		}
	}
}
