/*
 * Splits each key/value pair of the file-detail section into either a BIOS image record or a file
 * record, depending on whether the first comma-separated field is ROM. File records get a version
 * string built from hexadecimal fields. They also get a path whose leading folder token, such as
 * <WINSYSDIR>, is replaced with the matching folder on the current machine. Parse rebuilds both
 * arrays on each call, and GetBiosFamilies reads Bios as Parse left it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.Core.Cva.Sections;

/// <summary>
/// One non-ROM entry: the key is the file name, RelativePath keeps the token form and ExpandedPath
/// the resolved form.
/// </summary>
public class RelativePathInformation
{
    public string RelativePath { get; set; }
    public string ExpandedPath { get; set; }
    public string FileName { get; set; }
    public string FileVersion { get; set; }
    public string OsData { get; set; }
}

/// <summary>
/// One ROM entry; Date is assembled from four of the value's fields.
/// </summary>
public class BiosInformation
{
    public string BinFile { get; set; }
    public string BiosFamily { get; set; }
    public DateTime Date { get; set; }
}

public class DetailFileInformation
{
    public BiosInformation[] Bios { get; set; }
    public RelativePathInformation[] File { get; set; }

    public void Parse(IEnumerable<(string Key, string Value)> keyValues)
    {
        List<BiosInformation> biosList = new();
        List<RelativePathInformation> fileList = new();
        foreach ((string Key, string Value) kv in keyValues)
        {
            // A malformed date or a non-hexadecimal version field throws inside this try, and the
            // empty catch drops only that entry while the loop goes on.
            try
            {
                string[] elements = kv.Value.Split(',');
                // Only values with exactly six comma-separated fields are used; any other count
                // skips the pair without error.
                if (elements.Length != 6)
                {
                    continue;
                }

                if (elements[0].Equals("ROM", StringComparison.CurrentCultureIgnoreCase))
                {
                    // BIOS example: value ROM,ABC,01,15,20,21 gives BiosFamily ABC and date text
                    // 2021/01/15 (fields 4 and 5 concatenated, then 2 and 3). That text is parsed
                    // by Convert.ToDateTime under the current culture.
                    biosList.Add(new BiosInformation
                    {
                        BinFile = kv.Key,
                        BiosFamily = elements[1],
                        Date = Convert.ToDateTime(elements[4] + elements[5] + "/" + elements[2] + "/" + elements[3]),
                    });
                }
                else
                {
                    fileList.Add(new RelativePathInformation
                    {
                        RelativePath = elements[0],
                        ExpandedPath = ReplaceEnvironmentVariables(elements[0]),
                        FileName = kv.Key,
                        FileVersion = string.Join(".", elements.Skip(1).Take(4).Select(a => Convert.ToInt32(a, 16))),
                        OsData = elements[5],
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        // Both arrays are replaced, never appended, so they are non-null after Parse even when
        // nothing matched.
        Bios = biosList.ToArray();
        File = fileList.ToArray();
    }

    private string ReplaceEnvironmentVariables(string path)
    {
        // The lookup key is GetBefore's result for '>' plus '>' in upper case, so the token's case
        // does not matter. On a hit that same prefix, as written, is replaced by the mapped
        // folder; otherwise the path is returned unchanged.
        string token = (path.GetBefore(">") + ">").ToUpper();
        return !CvaFolderDefinitions.ContainsKey(token) ? path : path.Replace(path.GetBefore(">") + ">", CvaFolderDefinitions[token]);
    }

    /// <summary>
    /// One family per BIOS entry in Bios order; duplicates are kept.
    /// </summary>
    public string[] GetBiosFamilies()
    {
        List<string> biosFamilyList = new();
        foreach (BiosInformation bi in Bios)
        {
            biosFamilyList.Add(bi.BiosFamily);
        }

        return biosFamilyList.ToArray();
    }

    /// <summary>
    /// Keeps the first two characters, e.g. C:\Windows gives C:. Strings shorter than two,
    /// including an empty folder path, are returned as is.
    /// </summary>
    private static string Disk(string path) => path.Length < 2 ? path : path.Substring(0, 2);

    /// <summary>
    /// Built once from the current machine's folders, with upper-case keys to match the upper-cased
    /// token. &lt;PROGRAMFILESDIR&gt; and &lt;PROGRAMFILES&gt; map to the same folder, and the
    /// driver entries append \drivers.
    /// </summary>
    private static Dictionary<string, string> CvaFolderDefinitions = new()
    {
        { "<WINDIR>", Environment.GetFolderPath(Environment.SpecialFolder.Windows) },
        { "<WINSYSDIR>", Environment.GetFolderPath(Environment.SpecialFolder.System) },
        { "<WINSYSDIRX86>", Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) },
        { "<WINDISK>", Disk(Environment.GetFolderPath(Environment.SpecialFolder.Windows)) },
        { "<WINSYSDISK>", Disk(Environment.GetFolderPath(Environment.SpecialFolder.System)) },
        { "<WINSYSDISKX86>", Disk(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86)) },
        { "<PROGRAMFILESDIR>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) },
        { "<PROGRAMFILES>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) },
        { "<PROGRAMFILESDIRX86>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) },
        { "<COMMONFILESDIR>", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) },
        { "<COMMONFILESDIRX86>", Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) },
        { "<FONTDIR>", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) },
        { "<DRIVERS>", Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\drivers" },
        { "<DRIVERSX86>", Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + @"\drivers" },
    };
}
