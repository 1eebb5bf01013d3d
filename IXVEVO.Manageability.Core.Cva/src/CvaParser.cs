/*
 * Turns CVA INI text into a CvaEntity. The static Parse overloads wrap either an existing IIniFile
 * or raw lines, then each section is visited in order and routed by name. Section names are
 * normalized by dropping spaces and underscores. Per-language description and enhancement sections
 * go to the entity's aggregating objects, and every other section is matched against CvaEntity's
 * properties by reflection. A matched section class is filled either through its own
 * Parse(IEnumerable<(string Key, string Value)>) method or by copying keys into same-named string
 * properties. Each call uses a fresh parser and entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Common.Utilities;
using IXVEVO.Common.Utilities.Interfaces;
using IXVEVO.Manageability.Core.Cva.Sections;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Core.Cva;

public class CvaParser
{
    private const int IdxKey = 0;
    private const int IdxValue = 1;
    private const string SectionNameSoftwareDescription = "SoftwareDescription";
    private readonly IIniFile _iniParser;
    private readonly CvaEntity _cva;

    /// <summary>
    /// Content is passed as null, so the constructor uses this IIniFile instead of building an
    /// IniFile.
    /// </summary>
    public static CvaEntity Parse(IIniFile iniFile, ILogger logger = default)
    {
        var parser = new CvaParser(content: null, iniFile: iniFile, logger: logger);
        return parser.Parse();
    }

    /// <summary>
    /// Builds an IniFile from the given lines; a null or omitted logger falls back to NullLogger.
    /// </summary>
    public static CvaEntity Parse(string[] content, ILogger logger = default)
    {
        var parser = new CvaParser(content: content, iniFile: null, logger: logger);
        return parser.Parse();
    }

    private ILogger Logger = NullLogger.Instance;

    /// <summary>
    /// A supplied iniFile wins over content; an IniFile is built from content only when iniFile is
    /// null. Logger is never left null, so logging calls need no checks.
    /// </summary>
    private CvaParser(string[] content, IIniFile iniFile, ILogger logger = default)
    {
        _iniParser = iniFile ?? new IniFile(content);
        _cva = new CvaEntity();
        Logger = logger ?? NullLogger.Instance;
    }

    private CvaEntity Parse()
    {
        Logger.LogInformation("CvaParser: Parsing CVA");

        var cvaSections = _iniParser.GetAllSections();

        // A null or empty section list returns the entity with only SoftwareDescription and
        // Enhancements created. Otherwise sections are applied in the order GetAllSections returns
        // them.
        if (cvaSections is not { Length: > 0 })
        {
            Logger.LogInformation("CvaParser: no sections found");

            return _cva;
        }

        foreach (string section in cvaSections)
        {
            Logger.LogInformation("CvaParser: Parsing section " + section);
            ParseSection(section);
        }

        return _cva;
    }

    private void ParseSection(string sectionName)
    {
        // E.g. 'Detail File Information' becomes DetailFileInformation and 'Private_Fixes' becomes
        // PrivateFixes, lining up with property names. The original name is still used for lookups
        // in the INI data.
        string sName = sectionName.Replace(" ", string.Empty).Replace("_", string.Empty);
        string[] sectionStrings = _iniParser.GetSection(sectionName);

        // Language sections are checked first, so any name containing SoftwareDescription or
        // Enhancements never reaches property matching.
        if (ParseAsAggregatedLanguageSection(sName, sectionStrings))
        {
            return;
        }

        // A property matches when its name equals the normalized section name ignoring case and
        // its type is a class. String properties take the raw text. Other types must also have a
        // type name equal to the section name. A new instance is created each time, so a later
        // section mapping to the same property replaces the earlier one.
        foreach (var cvaPropInfo in CvaEntityPropertyInfos)
        {
            if (cvaPropInfo.Name.Equals(sName, StringComparison.CurrentCultureIgnoreCase) && cvaPropInfo.PropertyType.IsClass)
            {
                if (cvaPropInfo.PropertyType.Name.Equals(typeof(string).Name))
                {
                    ParseSectionString(sectionName, cvaPropInfo);
                }
                else if (cvaPropInfo.PropertyType.Name.Equals(sName, StringComparison.CurrentCultureIgnoreCase))
                {
                    ParseKeyValues(sectionName, cvaPropInfo, Activator.CreateInstance(cvaPropInfo.PropertyType));
                }
            }
        }
    }

    /// <summary>
    /// Returns true for every name containing either word, even when the section object's own Parse
    /// then ignores it, as Enhancements does for names not shaped language.Enhancements.
    /// </summary>
    private bool ParseAsAggregatedLanguageSection(string s, string[] strings)
    {
        if (s.Contains(SectionNameSoftwareDescription, StringComparison.CurrentCultureIgnoreCase))
        {
            _cva.SoftwareDescription.Parse(s, strings);
            return true;
        }

        if (s.Contains(nameof(Enhancements), StringComparison.CurrentCultureIgnoreCase))
        {
            _cva.Enhancements.Parse(s, strings);
            return true;
        }

        return false;
    }

    private void ParseSectionString(string sectionName, System.Reflection.PropertyInfo cvaPropInfo)
    {
        string[] strings = _iniParser.GetSection(sectionName);
        // The section's lines are joined with newlines and trimmed; a null section gives an empty
        // string.
        cvaPropInfo.SetValue(_cva, strings == null ? string.Empty : string.Join("\n", strings).Trim(), null);
    }

    private void ParseKeyValues(string sectionName, System.Reflection.PropertyInfo cvaPropInfo, object propInstance)
    {
        List<string[]> lines = _iniParser.GetKeyValues(sectionName);
        // Looks for a public instance Parse taking IEnumerable<(string Key, string Value)>. When
        // present, it receives every pair in file order, built from elements 0 and 1 of each line
        // array.
        var parseMethod = propInstance.GetType().GetMethod("Parse", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, System.Reflection.CallingConventions.Any, new[] { typeof(IEnumerable<(string Key, string Value)>) }, null);
        if (parseMethod != null)
        {
            parseMethod.Invoke(propInstance, new object[] { lines.Select(kv => (kv[IdxKey], kv[IdxValue])).ToList() });
        }
        else
        {
            // Fallback: each string property takes the value of the first line whose key equals
            // its name ignoring case. Non-string and unmatched properties keep their defaults;
            // e.g. key silentinstall fills InstallExecution.SilentInstall.
            var properties = propInstance.GetType().GetProperties();
            for (var i = 0; i < properties.Length; i++)
            {
                var propInfo = properties[i];
                foreach (string[] kv in lines.Where(kv => kv[IdxKey].Equals(propInfo.Name, StringComparison.CurrentCultureIgnoreCase) && propInfo.PropertyType == typeof(string)))
                {
                    propInfo.SetValue(propInstance, kv[IdxValue], null);
                    break;
                }
            }
        }

        // The instance is assigned even when no key matched, so a present but empty section still
        // yields a non-null object.
        cvaPropInfo.SetValue(_cva, propInstance, null);
    }

    /// <summary>
    /// Reflected once per process and shared by all parser instances.
    /// </summary>
    private static readonly System.Reflection.PropertyInfo[] CvaEntityPropertyInfos = typeof(CvaEntity).GetProperties();
}
