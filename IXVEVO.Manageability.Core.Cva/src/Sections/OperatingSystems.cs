/*
 * Keeps the operating-systems section as OS code to value pairs, with the first value for a code
 * winning. It answers support checks and list requests from its keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class OperatingSystems : IEnumerable<KeyValuePair<string, string>>
{
    private readonly Dictionary<string, string> _operatingSystems = new();

    /// <summary>
    /// A missing code gives an empty string, not an exception.
    /// </summary>
    public string this[string cvaOsCode] =>
        !_operatingSystems.TryGetValue(cvaOsCode, out var value) ? string.Empty : value;

    public void Parse(IEnumerable<(string Key, string Value)> keyValues)
    {
        foreach (var kv in keyValues)
        {
            if (!_operatingSystems.ContainsKey(kv.Key))
            {
                _operatingSystems.Add(kv.Key, kv.Value);
            }
        }
    }

    public bool Supports(string os)
    {
        // Exact, case-sensitive key check.
        return _operatingSystems.ContainsKey(os);
    }

    public string[] GetSupportedOsList()
    {
        return !_operatingSystems.IsNotNull() ? new string[] { } : _operatingSystems.Keys.ToArray();
    }

    /// <summary>
    /// Returns the same key list as GetSupportedOsList.
    /// </summary>
    public static implicit operator string[](OperatingSystems self) => self.GetSupportedOsList();

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        return _operatingSystems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _operatingSystems.GetEnumerator();
    }
}
