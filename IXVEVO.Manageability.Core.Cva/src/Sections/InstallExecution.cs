/*
 * Holds the install commands from the install section and derives either a silent command without
 * outer quotes or the MSI file named in it.
 */
using System;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class InstallExecution
{
    public string Install { get; set; }

    public string SilentInstall { get; set; }

    public string GetSanitizedSilentInstall()
    {
        if (SilentInstall == null)
        {
            return null;
        }

        var str = SilentInstall;

        // Outer quotes are stripped only when the string is longer than two characters and has no
        // other quote inside. E.g. "setup.exe /s" becomes setup.exe /s, while "a.exe" "b" stays
        // unchanged.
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

    public string GetMsiFile()
    {
        if (this.SilentInstall == null) return null;

        var command = this.SilentInstall;
        var msiPath = string.Empty;

        if (!string.IsNullOrEmpty(command))
        {
            // Uses the first .msi, ignoring case. Without one, or with an empty command, the
            // result is an empty string, while a null command gives null.
            var n = command.IndexOf(".msi", StringComparison.OrdinalIgnoreCase);

            if (n >= 0)
            {
                n += ".msi".Length;
                var msiEnd = n;
                for (; n < command.Length && command[n] == ' '; n++)
                {
                }

                // A quote after the extension, once spaces are skipped, marks a quoted path that
                // starts after the last quote before that point. E.g. msiexec /i "C:\x\a.msi" /qn
                // gives C:\x\a.msi.
                if (command.Length > n && command[n] == '\"')
                {
                    var openQuote = command.Substring(0, n).LastIndexOf('\"');
                    msiPath = (openQuote < 0) ? command.Substring(0, n) : command.Substring(openQuote + 1, n - openQuote - 1);
                }
                else
                {
                    // Unquoted, with msiexec anywhere, the result is the token after the last
                    // space before the extension, e.g. msiexec /i a.msi /qn gives a.msi. With no
                    // such space it stays empty.
                    if (command.IndexOf("msiexec", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        var lastSpace = command.Substring(0, msiEnd).LastIndexOf(' ');
                        if (lastSpace >= 0)
                        {
                            msiPath = command.Substring(lastSpace + 1, msiEnd - lastSpace - 1);
                        }
                    }
                    else
                    {
                        // Otherwise everything up to the extension, e.g. a.msi /q gives a.msi.
                        msiPath = command.Substring(0, msiEnd);
                    }
                }
            }
        }

        return msiPath;
    }
}
