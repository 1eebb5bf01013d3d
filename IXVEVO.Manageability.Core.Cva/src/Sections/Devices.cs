/*
 * Maps device IDs from the devices section to their values, filled through Parse. Lookups accept
 * an exact ID or an ID sharing a prefix with a stored key. Enumeration yields the stored pairs
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class Devices : IEnumerable<KeyValuePair<string, string>>
{
    private readonly Dictionary<string, string> _devices = new();

    public string[] this[string deviceId]
    {
        get
        {
            // Null or empty IDs and an empty map give an empty array, never null.
            if (_devices == null || _devices.Count < 1 || string.IsNullOrEmpty(deviceId))
            {
                return Array.Empty<string>();
            }

            // An exact, case-sensitive key hit returns just that one value.
            if (_devices.ContainsKey(deviceId))
            {
                return new[] { _devices[deviceId] };
            }

            // Otherwise every key that is a prefix of deviceId, or that deviceId is a prefix of,
            // adds its value; e.g. PCI\VEN_1&DEV_2&SUBSYS_3 matches key PCI\VEN_1&DEV_2. No match
            // gives an empty array.
            IEnumerable<string> subIdList = _devices.Keys.Where(key => key.StartsWith(deviceId) || deviceId.StartsWith(key));

            List<string> infList = new();
            foreach (string key in subIdList)
            {
                infList.Add(_devices[key]);
            }

            return infList.ToArray();
        }
    }

    public bool Contains(string deviceId)
    {
        // Same two-way prefix rule as the indexer, returning true on the first match.
        return _devices.Keys.ToArray().Any(key => key.StartsWith(deviceId) || deviceId.StartsWith(key));
    }

    public bool Contains<T>(T deviceId)
    {
        var keyArray = _devices.Keys.ToArray();
        // Returns false unless deviceId implements IEqualityComparer<T>; otherwise each key is
        // tested with deviceId.Equals.
        if (deviceId is not IEqualityComparer<T>)
        {
            return false;
        }

        return keyArray.Any(deviceId.Equals);
    }

    public void Parse(IEnumerable<(string Key, string Value)> keyValues)
    {
        foreach ((string Key, string Value) kv in keyValues)
        {
            // The first value for a key is kept and later duplicates are ignored; the value is
            // stored after ReplaceByEmpty with a double quote.
            if (!_devices.ContainsKey(kv.Key))
            {
                _devices.Add(kv.Key, kv.Value.ReplaceByEmpty("\""));
            }
        }
    }

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        return _devices.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _devices.GetEnumerator();
    }
}
