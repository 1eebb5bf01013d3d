/*
 * Collects enhancement text per language from sections named language.Enhancements and exposes it
 * by language code. The US text serves as the default string form. CvaParser calls Parse on one
 * shared instance for each such section.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class Enhancements : IEnumerable<KeyValuePair<string, string>>
{
    private readonly Dictionary<string, string> _enhancements = new();

    public string this[string language]
    {
        get
        {
            // Missing languages give an empty string rather than an exception.
            if (!_enhancements.ContainsKey(language))
            {
                return string.Empty;
            }

            return _enhancements[language];
        }
    }

    public void Parse(string propName, string[] content)
    {
        string[] splitted = propName.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
        // propName arrives with spaces and underscores removed; e.g. US.Enhancements gives lang
        // US. A name without a dot, or with another second part, is ignored.
        if (splitted.Length <= 1 || !splitted[1].EqualsIgnoreCase(nameof(Enhancements)))
        {
            return;
        }

        string lang = splitted[0];

        string data = content == null ? string.Empty
            : string.Join("\n", content).Trim();

        // The first section per language wins; keys are case-sensitive, so us and US are separate
        // entries.
        if (!_enhancements.ContainsKey(lang))
        {
            _enhancements.Add(lang, data);
        }
    }

    public static implicit operator string(Enhancements self)
    {
        return self?.ToString();
    }

    public override string ToString()
    {
        // Returns only the DEFAULT_LANGUAGE entry, or an empty string; the implicit conversion
        // maps a null instance to null.
        if (!_enhancements.ContainsKey(CvaEntity.DEFAULT_LANGUAGE))
        {
            return string.Empty;
        }

        return _enhancements[CvaEntity.DEFAULT_LANGUAGE];
    }

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        return _enhancements.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _enhancements.GetEnumerator();
    }
}
