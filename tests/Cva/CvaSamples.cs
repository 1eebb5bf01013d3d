/*
 * Produces sample CVA content for the tests. SoftPaq returns the lines of a package that fills
 * every section, and WriteSoftPaq writes those lines together with a matching .exe into a folder,
 * usually one made by NewFolder under the temp path. The CVA's SHA-256 is computed from that exe
 * unless the caller passes a hash, which is how tests build a package whose hash does not match.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace IXVEVO.Tests
{
    /// <summary>
    /// CVA files as packages ship them, written into a fresh temp folder.
    /// </summary>
    public static class CvaSamples
    {
        public static string NewFolder()
        {
            // The GUID in "N" form, 32 hex digits without dashes, gives every caller its own
            // folder, so files from different tests never meet.
            string dir = Path.Combine(Path.GetTempPath(), "ixvevo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The leading ";" line, the multi-line description section, the quoted SilentInstall and
        /// the repeated WT64_1809_INFPath key are the edge cases the parser tests rely on.
        /// dpbCompliant only switches DPB_Compliant between 1 and 0.
        /// </summary>
        public static string[] SoftPaq(string number, string sha256, bool dpbCompliant = true) => new[]
        {
            "; package description",
            "[CVA File Information]",
            "CVATimeStamp=20240102",
            "CVASyntaxVersion=2.1",
            "[Softpaq]",
            "SoftpaqNumber=" + number,
            "SoftPaqSHA256=" + sha256,
            "[General]",
            "Version=1.2.3",
            "VendorVersion=31.0.101.4502 A",
            "Category=Driver - Network",
            "Type=Driver",
            "[Private]",
            "DPB_Compliant=" + (dpbCompliant ? "1" : "0"),
            "[Software Title]",
            "US=Network Driver, Wired",
            "[US.Software Description]",
            "Installs the wired network driver.",
            "Second line.",
            "[Install Execution]",
            "SilentInstall=\"setup.exe -s\"",
            "[System Information]",
            "SysId1=0x8A05",
            "SysName1=Model One, Model Two",
            "[Devices_INFPath]",
            "WT64_1809_INFPath=src\\win10",
            "WT64_1809_INFPath=src\\common",
            "W11_INFPath=src\\win11",
            "[ReturnCode]",
            "0:SUCCESS:NOREBOOT=The install succeeded",
            "3010:SUCCESS:REBOOT=Reboot needed, a=b",
            "1:FAILURE:NOREBOOT=Failed",
            "[Operating Systems]",
            "WT64_1809=Windows 10 1809",
        };

        /// <summary>
        /// Writes a SoftPaq CVA and its exe into a folder; the CVA's hash matches the exe unless a
        /// hash is given.
        /// </summary>
        public static string WriteSoftPaq(string dir, string number, bool dpbCompliant = true, string sha256 = null)
        {
            string exe = Path.Combine(dir, number + ".exe");
            File.WriteAllText(exe, "payload of " + number);
            using (var sha = SHA256.Create())
            {
                // The hash is only computed when the caller left sha256 null. BitConverter writes
                // bytes as "AB-01", so removing the dashes and lower-casing gives "ab01", in the
                // same form as the hex text the caller may pass.
                sha256 ??= BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(exe))).Replace("-", "").ToLowerInvariant();
            }

            string cva = Path.Combine(dir, number + ".cva");
            // The CVA takes the exe's base name, so "sp1" gives sp1.cva next to sp1.exe. The
            // driver pack tests expect the analysis to find the exe by that name.
            File.WriteAllLines(cva, SoftPaq(number, sha256, dpbCompliant));
            return cva;
        }
    }
}
