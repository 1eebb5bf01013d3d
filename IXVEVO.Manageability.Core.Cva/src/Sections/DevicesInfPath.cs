/*
 * Groups INF paths by OS key. Parse strips the _INFPath suffix from each key and collects its
 * values into a set. GetInfPathList tries an exact key first, then a key followed by an underscore
 * inside the target. SupportsOs accepts only an exact key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class DevicesInfPath : IEnumerable<KeyValuePair<string, string[]>>
{
    private const string OsArchitectureSuffix = "_INFPath";

    /// <summary>
    /// True when no OS key has been parsed; it never yields null.
    /// </summary>
    public bool? IsEmpty => _dictionary.Count == 0;

    public void Parse(IEnumerable<(string Key, string Value)> keyValues)
    {
        foreach ((string Key, string Value) kv in keyValues)
        {
            // E.g. keys X64_INFPath and x64_infpath both become X64; the suffix is removed only at
            // the end of the key, ignoring case.
            string key = Regex.Replace(kv.Key, OsArchitectureSuffix + "$", string.Empty, RegexOptions.IgnoreCase).ToUpper();
            if (!_dictionary.ContainsKey(key))
            {
                // Each OS gets a case-insensitive set, so the same path listed twice, even in
                // different case, is stored once.
                _dictionary.Add(key, new HashSet<string>(StringComparer.CurrentCultureIgnoreCase));
            }

            _dictionary[key].Add(kv.Value);
        }
    }

    public string[] GetInfPathList(string targetOs)
    {
        // An empty target gives null instead of an array.
        if (targetOs.Length.Equals(0))
        {
            return null;
        }

        // These five codes throw InvalidOperationException instead of being looked up.
        if (targetOs.Equals("WT32", StringComparison.CurrentCultureIgnoreCase) || targetOs.Equals("WT64", StringComparison.CurrentCultureIgnoreCase) || targetOs.Equals("WTIOT64", StringComparison.CurrentCultureIgnoreCase) ||
            targetOs.Equals("W11", StringComparison.CurrentCultureIgnoreCase) || targetOs.Equals("W11A", StringComparison.CurrentCultureIgnoreCase))
        {
            throw new InvalidOperationException();
        }

        // The exact lookup ignores case through the dictionary's comparer.
        if (_dictionary.ContainsKey(targetOs) && _dictionary[targetOs].Count > 0)
        {
            return _dictionary[targetOs].ToArray();
        }

        // Fallback: the first entry, in enumeration order, whose key plus an underscore appears
        // anywhere in the upper-cased target, e.g. target abc_21h2 matches key ABC. No match gives
        // null.
        foreach (var entry in _dictionary)
        {
            if (targetOs.ToUpperInvariant().Contains(entry.Key.ToUpperInvariant() + "_"))
            {
                return entry.Value.ToArray();
            }
        }

        return null;
    }

    public string[] GetOsKeys() => _dictionary.Keys.ToArray();

    public string[] this[string targetOs] => GetInfPathList(targetOs);

    public bool SupportsOs(string targetOs)
    {
        if (_dictionary.Count < 1 || string.IsNullOrEmpty(targetOs))
        {
            return false;
        }

        // A trailing _INFPath is removed from the target and only an exact case-insensitive key
        // counts. A target that GetInfPathList matches only through its underscore fallback
        // therefore returns false here.
        if (targetOs.EndsWith(OsArchitectureSuffix, StringComparison.CurrentCultureIgnoreCase))
        {
            targetOs = targetOs.Substring(0, targetOs.Length - OsArchitectureSuffix.Length);
        }

        return _dictionary.Any(entry => entry.Key.Equals(targetOs, StringComparison.CurrentCultureIgnoreCase));
    }

    public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator()
    {
        // Yields a snapshot: each set is copied to a new array, so changing the returned arrays
        // does not touch the stored sets.
        List<KeyValuePair<string, string[]>> list = new();
        foreach (KeyValuePair<string, HashSet<string>> entry in _dictionary)
        {
            list.Add(new KeyValuePair<string, string[]>(entry.Key, entry.Value.ToArray()));
        }

        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Keys compare ignoring case under the invariant culture; Parse also upper-cases them.
    /// </summary>
    private Dictionary<string, HashSet<string>> _dictionary = new(StringComparer.InvariantCultureIgnoreCase);
}
