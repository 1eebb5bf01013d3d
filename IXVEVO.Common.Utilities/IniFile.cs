using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Common.Utilities.Interfaces;

namespace IXVEVO.Common.Utilities
{
    /// <summary>
    /// An INI document held in memory, read from lines or from a file. Section and key names match
    /// ignoring case; a section written twice is read as one. When Filename is set, every write is
    /// saved to that file at once.
    /// </summary>
    public class IniFile : IIniFile
    {
        private readonly List<KeyValuePair<string, List<string>>> _sections = new List<KeyValuePair<string, List<string>>>();

        public IniFile()
        {
        }

        public IniFile(string filename)
        {
            Filename = filename;
            if (File.Exists(filename))
            {
                Load(File.ReadAllLines(filename));
            }
        }

        public IniFile(string[] content)
        {
            Load(content ?? new string[0]);
        }

        public string Filename { get; set; }

        public string[] GetAllSections() => _sections.Select(s => s.Key).ToArray();

        public string[] GetSection(string section) => Find(section)?.ToArray();

        public List<string[]> GetKeyValues(string section)
        {
            var result = new List<string[]>();
            foreach (string line in Find(section) ?? new List<string>())
            {
                string trimmed = line.Trim();
                int idx = trimmed.IndexOf('=');
                if (trimmed.StartsWith(";") || idx <= 0)
                {
                    continue;
                }

                result.Add(new[] { trimmed.Substring(0, idx).Trim(), trimmed.Substring(idx + 1).Trim() });
            }

            return result;
        }

        /// <summary>
        /// The value of the first key of that name in the section, or "" when there is none.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            return GetKeyValues(section).FirstOrDefault(kv => kv[0].Equals(key, StringComparison.OrdinalIgnoreCase))?[1] ?? string.Empty;
        }

        /// <summary>
        /// Sets the first key of that name, or adds it, creating the section when needed.
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = Find(section);
            if (lines == null)
            {
                lines = new List<string>();
                _sections.Add(new KeyValuePair<string, List<string>>(section, lines));
            }

            string newLine = key + "=" + value;
            int idx = lines.FindIndex(l => l.Contains("=") && !l.TrimStart().StartsWith(";") && l.Substring(0, l.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase));
            if (idx >= 0)
            {
                lines[idx] = newLine;
            }
            else
            {
                int last = lines.FindLastIndex(l => l.Trim().Length > 0);
                lines.Insert(last + 1, newLine);
            }

            Save();
        }

        /// <summary>
        /// The "key=value" lines of a section, or null when there is no such section.
        /// </summary>
        public string[] IniReadSection(string section)
        {
            return Find(section) == null ? null : GetKeyValues(section).Select(kv => kv[0] + "=" + kv[1]).ToArray();
        }

        /// <summary>
        /// Removes every line of a section; the section itself stays.
        /// </summary>
        public void ClearSection(string section)
        {
            Find(section)?.Clear();
            Save();
        }

        private List<string> Find(string section)
        {
            return _sections.FirstOrDefault(s => s.Key.Equals(section, StringComparison.OrdinalIgnoreCase)).Value;
        }

        private void Load(IEnumerable<string> content)
        {
            List<string> current = null;
            foreach (string line in content)
            {
                string trimmed = line?.Trim() ?? string.Empty;
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    string name = trimmed.Substring(1, trimmed.Length - 2).Trim();
                    current = Find(name);
                    if (current == null)
                    {
                        current = new List<string>();
                        _sections.Add(new KeyValuePair<string, List<string>>(name, current));
                    }
                }
                else if (current != null)
                {
                    current.Add(line);
                }
            }
        }

        private void Save()
        {
            if (string.IsNullOrEmpty(Filename))
            {
                return;
            }

            var lines = new List<string>();
            foreach (var section in _sections)
            {
                lines.Add("[" + section.Key + "]");
                lines.AddRange(section.Value);
            }

            File.WriteAllLines(Filename, lines);
        }
    }
}
