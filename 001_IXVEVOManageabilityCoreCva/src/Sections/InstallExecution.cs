using System;

namespace IXVEVO.Manageability.Core.Cva.Sections;

/// <summary>
/// Raw install command lines taken from the package description.
/// </summary>
public class InstallExecution
{
    public string Install { get; set; }

    public string SilentInstall { get; set; }

    /// <summary>
    /// Removes one pair of outer quotes only when no quote is left inside, so a quoted path
    /// followed by quoted arguments keeps its quotes.
    /// </summary>
    public string GetSanitizedSilentInstall()
    {
        if (SilentInstall == null)
        {
            return null;
        }

        var str = SilentInstall;

        if (str.Length > 2 && str[0] == '\"' && str[str.Length - 1] == '\"')
        {
            var clean = str.Substring(1, str.Length - 2);
            if (clean.IndexOf('\"') < 0)
            {
                str = clean;
            }
        }

        return str;
    }

    /// <summary>
    /// Takes the first ".msi" path from the silent command. It returns null when the command is
    /// null and an empty string when no path is found.
    /// </summary>
    public string GetMsiFile()
    {
        if (this.SilentInstall == null) return null;

        var c = this.SilentInstall;
        var op = string.Empty;

        if (!string.IsNullOrEmpty(c))
        {
            var n = c.IndexOf(".msi", StringComparison.OrdinalIgnoreCase);

            if (n >= 0)
            {
                n += ".msi".Length;
                var e = n;
                for (; n < c.Length && c[n] == ' '; n++)
                {
                }

                // A quote after the extension means the path is quoted, so the text back to the
                // opening quote is taken.
                if (c.Length > n && c[n] == '\"')
                {
                    var l = c.Substring(0, n).LastIndexOf('\"');
                    op = (l < 0) ? c.Substring(0, n) : c.Substring(l + 1, n - l - 1);
                }
                else
                {
                    // For msiexec commands the path is the word before ".msi"; otherwise
                    // everything before it is taken.
                    if (c.IndexOf("msiexec", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        var ol = c.Substring(0, e).LastIndexOf(' ');
                        if (ol >= 0)
                        {
                            op = c.Substring(ol + 1, e - ol - 1);
                        }
                    }
                    else
                    {
                        op = c.Substring(0, e);
                    }
                }
            }
        }

        return op;
    }
}
