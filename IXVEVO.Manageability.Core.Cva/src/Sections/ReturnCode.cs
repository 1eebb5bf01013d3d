/*
 * Parses return code entries whose keys read code:result:reboot and whose values are descriptions,
 * keeping one ReturnCodeInfo per numeric code. Malformed entries are logged and skipped so one bad
 * line does not stop the rest. After Parse, the indexer returns null for unknown codes, and
 * IsSuccessful reports whether a code is known with a Success result, plus its reboot flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Common.Utilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Core.Cva.Sections {
	public class ReturnCode : IEnumerable<ReturnCodeInfo> {
		public static readonly string Success = "SUCCESS";
		public static readonly string Failure = "FAILURE";
		public static readonly string Cancel = "CANCEL";
		public static readonly string Reboot = "REBOOT";
		public static readonly string NoReboot = "NOREBOOT";

		private readonly Dictionary<int, ReturnCodeInfo> Items = new Dictionary<int, ReturnCodeInfo>();
		private readonly ILogger _logger;

		public int Count { get { return Items.Count; } }

		public ReturnCode() : this(null) {
			
		}

		public ReturnCode(ILogger logger = null) {
			_logger = logger ?? NullLogger.Instance;
		}

		public ReturnCodeInfo this[int returnCode] => !Items.TryGetValue(returnCode, out var info) ? null : info;

		public void Parse(IEnumerable<(string Key, string Value)> keyValues) {
			foreach (var kvPair in keyValues) {
				try {
					// For example "0:SUCCESS:NOREBOOT" becomes code 0, result Success and no
					// reboot; any third part other than REBOOT, compared ignoring case, means no
					// reboot.
					var split = kvPair.Key.Split(':');
					if (split.Length != 3) {
						_logger.Log(LogLevel.Warning, $"Return Code entry {kvPair.Key} is incomplete or doesn't match CVA spec syntax");
						continue;
					}

					// 0 is ReturnCode
					// 1 is result
					// 2 is system reboot required

					var rcInfo = new ReturnCodeInfo {
						ReturnCode = Convert.ToInt32(split[0]),
						InstallationReturnCodeResultType = GetResult(split[1]),
						RebootRequirement = split[2].Equals(Reboot, StringComparison.OrdinalIgnoreCase),
						ReturnCodeDescription = kvPair.Value
					};

					// The first entry for a code wins; later duplicates are only logged.
					if (!Items.ContainsKey(rcInfo.ReturnCode)) {
						Items[rcInfo.ReturnCode] = rcInfo;
					} else {
						_logger.LogWarning($"Duplicate return code {rcInfo.ReturnCode} found");
					}
				} catch (Exception ex) {
					// A non-numeric or out-of-range code makes Convert.ToInt32 throw, which lands
					// here and drops just that entry.
					_logger.Log(LogLevel.Error, $"Exception while parsing ReturnCode: {ex}");
				}
			}
		}

		private ReturnCodeResultType GetResult(string resultText) {
			// Matching ignores case, so "success" maps to Success; unrecognised text becomes
			// Invalid, which IsSuccessful treats as not successful.
			return Enum.TryParse(resultText, true, out ReturnCodeResultType result) ? result : ReturnCodeResultType.Invalid;
		}

		public bool IsSuccessful(int returnCode, out bool rebootRequired) {
			rebootRequired = false;
			if (Items.Keys.Contains(returnCode)) {
				var result = Items[returnCode].InstallationReturnCodeResultType;
				var reboot = Items[returnCode].RebootRequirement;

				if (result == ReturnCodeResultType.Success) {
					rebootRequired = reboot;
					return true;
				}
			}

			return false;
		}

		public IEnumerator<ReturnCodeInfo> GetEnumerator() {
			// Enumerates a copy of the values, so later Parse calls cannot disturb it.
			return Items.Values.ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
