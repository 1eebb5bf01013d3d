using System.Collections.Generic;

namespace IXVEVO.Common.Utilities.Interfaces
{
    /// <summary>
    /// Read access to the sections of an INI-style document.
    /// </summary>
    public interface IIniFile
    {
        /// <summary>
        /// The section names in file order, spelled as written.
        /// </summary>
        string[] GetAllSections();

        /// <summary>
        /// The raw lines of a section, or null when there is no such section.
        /// </summary>
        string[] GetSection(string section);

        /// <summary>
        /// The {key, value} pairs of a section, split at the first '='; never null.
        /// </summary>
        List<string[]> GetKeyValues(string section);
    }
}
