using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// A downloaded SoftPaq (or signed data cab): its integrity, the names and web addresses of
    /// the files of a SoftPaq number, its extraction and its install command.
    /// </summary>
    public partial class Softpaq
    {
        /// <summary>
        /// The values are those of the same exit codes (ExitCodeType), which /VerifySoftpaq ends with.
        /// </summary>
        public enum IntegrityResults
        {
            NoError = 0,
            NotFound = 1,
            ExceptionOccurred = 2,
            InvalidCompany = 3,
            AuthenticodeFailed = 4,
            CertificateChainFailed = 5,
        }

        public enum AccessType
        {
            AccessType_User,
            AccessType_SYSTEM,
        }

        public const string RELEASE_TYPE_CRITICAL = "Critical";
        public const string RELEASE_TYPE_RECOMMENDED = "Recommended";
        public const string RELEASE_TYPE_ROUTINE = "Routine";

        /// <summary>
        /// The organisation the signing certificate must name.
        /// </summary>
        private const string PUBLISHER = "O=IXVEVO Inc.";

        private const string SOFTPAQ_PREFIX = "sp";

        /// <summary>
        /// The web folder of the SoftPaqs, on the server of the data downloads.
        /// </summary>
        private const string SOFTPAQ_WEB_FOLDER = "/pub/softpaq/";

        /// <summary>
        /// SoftPaqs are kept in web folders of 500 numbers, e.g. sp71501-72000.
        /// </summary>
        private const int SOFTPAQS_PER_WEB_FOLDER = 500;

        private IntegrityResults? _integrity;

        public Softpaq(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// True when the file carries a valid Authenticode signature of the publisher.
        /// </summary>
        public bool IsSignedByHP => IsSignedByHPResult == IntegrityResults.NoError;

        /// <summary>
        /// The result of the signature check, made once.
        /// </summary>
        public IntegrityResults IsSignedByHPResult => (_integrity ??= CheckIntegrity());

        /// <summary>
        /// The message of the exception that stopped the check.
        /// </summary>
        public string IsSignedByHPExceptionErr { get; private set; }

        private IntegrityResults CheckIntegrity()
        {
            if (!File.Exists(Path))
            {
                return IntegrityResults.NotFound;
            }

            try
            {
                if (!WinTrust.VerifyEmbeddedSignature(Path))
                {
                    return IntegrityResults.AuthenticodeFailed;
                }

                var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(Path));
                if (certificate.Subject.IndexOf(PUBLISHER, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return IntegrityResults.InvalidCompany;
                }

                using (var chain = new X509Chain())
                {
                    // As for the application's own files: the revocation list is not asked for
                    // when working from the offline repository.
                    chain.ChainPolicy.RevocationMode = Settings.Default.UseRepository ? X509RevocationMode.NoCheck : X509RevocationMode.Online;
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                    if (!chain.Build(certificate) && !chain.ChainStatus.Any(s => s.Status == X509ChainStatusFlags.OfflineRevocation))
                    {
                        return IntegrityResults.CertificateChainFailed;
                    }
                }
                return IntegrityResults.NoError;
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine($"Checking the signature of '{Path}' failed: {ex.Message}");
                IsSignedByHPExceptionErr = ex.Message;
                return IntegrityResults.ExceptionOccurred;
            }
        }

        /// <summary>
        /// The file names of a SoftPaq number ("12345" or "sp12345"): the package
        /// ("sp12345.exe"), its CVA and its release notes.
        /// </summary>
        public static string Filenames(string softpaqNumber, out string cvaFilename, out string htmlFilename)
        {
            string name = SOFTPAQ_PREFIX + Number(softpaqNumber);
            cvaFilename = name + ".cva";
            htmlFilename = name + ".html";
            return name + ".exe";
        }

        /// <summary>
        /// The web addresses of the files of a SoftPaq number, e.g.
        /// https://downloads.example/pub/softpaq/sp71501-72000/sp71913.exe; the server is the one
        /// of the data downloads (HTTPURL2).
        /// </summary>
        public static string Uri(string softpaqNumber, out string cvaUri, out string htmlUri)
        {
            string number = Number(softpaqNumber);
            int first = (int.Parse(number) - 1) / SOFTPAQS_PER_WEB_FOLDER * SOFTPAQS_PER_WEB_FOLDER + 1;
            string server = Settings.Default.HTTPURL2;
            if (!server.Contains("://"))
            {
                server = System.Uri.UriSchemeHttps + "://" + server;
            }
            string folder = new System.Uri(new System.Uri(server), $"{SOFTPAQ_WEB_FOLDER}{SOFTPAQ_PREFIX}{first}-{first + SOFTPAQS_PER_WEB_FOLDER - 1}/").ToString();

            string exe = Filenames(number, out string cva, out string html);
            cvaUri = folder + cva;
            htmlUri = folder + html;
            return folder + exe;
        }

        /// <summary>
        /// The folder name a SoftPaq is extracted to: its id and name, without characters a file
        /// name may not hold.
        /// </summary>
        public static string ExtractedFolderNameFormatted(string id, string name)
        {
            string folder = string.IsNullOrEmpty(name) ? id : $"{id} - {name}";
            return new string(folder.Where(c => !System.IO.Path.GetInvalidFileNameChars().Contains(c)).ToArray()).Trim();
        }

        /// <summary>
        /// The text of the CVA return code entry ("3010:SUCCESS:REBOOT=Reboot required") of an
        /// install's exit code, whether it means success and whether a reboot is needed. Without
        /// an entry, 0 is a success and 3010 a success that needs a reboot; the text is then
        /// empty.
        /// </summary>
        public static string InstallReturnCodeString(int exitCode, string[] cvaReturnCodes, out bool successful, out bool rebootRequired)
        {
            foreach (var entry in cvaReturnCodes ?? new string[0])
            {
                int equals = entry.IndexOf('=');
                string[] key = (equals < 0 ? entry : entry.Substring(0, equals)).Split(':');
                if (key.Length < 2 || !int.TryParse(key[0].Trim(), out int code) || code != exitCode)
                {
                    continue;
                }

                successful = key[1].Trim().Equals("SUCCESS", StringComparison.OrdinalIgnoreCase);
                rebootRequired = key.Length > 2 && key[2].Trim().Equals("REBOOT", StringComparison.OrdinalIgnoreCase);
                return equals < 0 ? entry.Trim() : entry.Substring(equals + 1).Trim();
            }

            successful = exitCode == 0 || exitCode == 3010;
            rebootRequired = exitCode == 3010;
            return string.Empty;
        }

        private static string Number(string softpaqNumber)
        {
            string number = softpaqNumber.Trim();
            return number.StartsWith(SOFTPAQ_PREFIX, StringComparison.OrdinalIgnoreCase) ? number.Substring(SOFTPAQ_PREFIX.Length) : number;
        }
    }
}
