using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.ImageAssistant.ImagePal.Views;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Collections.Concurrent;
using static IXVEVO.ImageAssistant.ImagePal.Models.PlatformList;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public static class Utilities
    {
        private const string EmbeddedWin7Name = "Microsoft Windows 7 Embedded";
        private const string EmbeddedWin81Name = "Microsoft Windows 8.1 Embedded";

        /// <summary>
        /// The signer's certificate subject must contain "O=" followed by one of these names. The
        /// match is a substring check, case-insensitive.
        /// </summary>
        private static string[] IMAGEPAL_REFERENCE_PUBLISHERS = new string[] { "IXVEVO Inc.", "Velvito-Calmelix Company", "Microsoft Corporation", "DigiCert Inc", "DigiCert, Inc.", "\"DigiCert, Inc.\"", "Json.NET", ".NET Foundation", ".NET" };
        private static string[] _longtermOsBranches = new string[] { "LTSB", "LTSC" };

        /// <summary>
        /// Distinct ExtendedUpdateInfo(updates) from updateInfoList by Id
        /// where if the Id and Sp are the same
        /// combine OSList and DriverCompliantProducts.
        /// </summary>
        /// <param name="updateInfoList"></param>
        /// <returns></returns>
        public static List<ExtendedUpdateInfo> DedupExtendedUpdateInfoList(List<ExtendedUpdateInfo> updateInfoList)
        {
            ExtendedUpdateInfoComparer updComparer = new ExtendedUpdateInfoComparer();
            OSInfoComparer osComparer = new OSInfoComparer();
            StringComparer currCmp = StringComparer.CurrentCulture;

            List<ExtendedUpdateInfo> dedupList = new List<ExtendedUpdateInfo>(updateInfoList.Distinct(updComparer));
            foreach (var item in dedupList)
            {
                AddOsAndPlatformFromDupsToDedupedItem(updateInfoList, osComparer, currCmp, item);
            }

            return dedupList;
        }

        /// <summary>
        /// Adds missing OSList and DriverCompliantProducts into deDeduped item.
        /// </summary>
        /// <param name="updateInfoList">List of updates containing duplicates.</param>
        /// <param name="osComparer">OSInfoComparer.</param>
        /// <param name="currCmp">string comparer.</param>
        /// <param name="item">Deduped update item.</param>
        private static void AddOsAndPlatformFromDupsToDedupedItem(List<ExtendedUpdateInfo> updateInfoList, OSInfoComparer osComparer, StringComparer currCmp, ExtendedUpdateInfo item)
        {
            // Get each of all same Id and Spin ExtendedUpdateInfo and
            // add Unique DriverCompliantProducts to the first item
            IEnumerable<ExtendedUpdateInfo> itemsWithSameId = updateInfoList.Where(i => i.Id.ToLower() == item.Id.ToLower());
            // Starts at 1 because element 0 is the merge target. Each ElementAt call re-runs the
            // Where filter, so the cost is quadratic in the number of duplicates.
            for (int index = 1; index < itemsWithSameId.Count(); index++)
            {
                // Add missing OSList
                foreach (var os in itemsWithSameId.ElementAt(index).SupportedOSList)
                {
                    if (!itemsWithSameId.ElementAt(0).SupportedOSList.Contains(os, osComparer))
                    {
                        itemsWithSameId.ElementAt(0).SupportedOSList.Add(os);
                    }
                } // End of missing OSList loop

                // Add missing DriverCompliantProducts
                foreach (var p in itemsWithSameId.ElementAt(index).SupportedProducts)
                {
                    if (!itemsWithSameId.ElementAt(0).SupportedProducts.Contains(p, currCmp))
                    {
                        itemsWithSameId.ElementAt(0).SupportedProducts.Add(p);
                    }
                } // End add product loop

                foreach (var systemId in itemsWithSameId.ElementAt(index).SupportedSystemIds)
                {
                    if (!itemsWithSameId.ElementAt(0).SupportedSystemIds.Contains(systemId, currCmp))
                    {
                        itemsWithSameId.ElementAt(0).SupportedSystemIds.Add(systemId);
                    }
                } // End add product loop

            } // End add item loop

            // Copy updated lists to the deduped item
            item.SupportedOSList = itemsWithSameId.ElementAt(0).SupportedOSList;
            item.SupportedProducts = itemsWithSameId.ElementAt(0).SupportedProducts;
        }

        /// <summary>
        /// Convert List into string containing new line separator.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="CSVFormat">Is in CSVFormat?</param>
        /// <returns></returns>
        /// <remarks>CSVFormat puts value in comma sep value</remarks>
        public static string StringListToString(List<string> list, bool CSVFormat = false)
        {
            StringBuilder strInfo = new StringBuilder();
            string strList = string.Empty;
            char[] charsToTrim = { ';', ' ', '\n' };
            if (list != null && list.Count > 0)
            {
                if (list.Count == 1)
                {
                    strInfo.AppendFormat("{0}", list.ElementAt(0).Replace(',', ';'));
                    strList = strInfo.ToString();
                }
                else
                {
                    string quote = CSVFormat ? "\"" : string.Empty;
                    strInfo.Append(quote);
                    for (int index = 0; index < (list.Count - 1); index++)
                    {
                        strInfo.AppendFormat("{0}\n", list.ElementAt(index).Replace(',', ';'));
                    }
                    strInfo.AppendFormat("{0}", list.ElementAt(list.Count - 1).Replace(',', ';'));
                    strList = strInfo.ToString();
                    strList = strList.TrimEnd(charsToTrim);
                    strList += quote;
                }
            }

            return strList;
        }

        public static string IntBytesToMBString(int value)
        {
            CultureInfo culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            // Binary megabytes with one decimal place, e.g. 1572864 bytes gives "1.5 MB" in an
            // en-US culture.
            double mb = value / (1024.0 * 1024.0);
            return string.Format(culture, "{0:N1} MB", mb);
        }


        /// <summary>
        /// Convert StringBuilder to StreamReader
        /// </summary>
        /// <param name="sb">Input StringBuilder</param>
        /// <returns></returns>
        private static StreamReader ToMemoryStreamReader(StringBuilder sb)
        {
            if (sb != null)
            {
                var xmlContent = XmlHelper.RemoveInvalidChars(sb.ToString());
                return new StreamReader(new MemoryStream(UnicodeEncoding.Unicode.GetBytes(xmlContent)), UnicodeEncoding.Unicode);
            }
            return null;
        }

        /// <summary>
        /// Convert StringBuilder to StreamReader, if StringBuilder is bigger than threshold, StringBuilder will be dumped to FileStream to reduce memory usage
        /// </summary>
        /// <param name="refStringBuilder">Input StringBuilder</param>
        /// <returns></returns>
        public static StreamReader ToStreamReader(ref StringBuilder refStringBuilder)
        {
            if (refStringBuilder != null)
            {
                // If the size is smaller than 8MB, just put it in memory
                if (refStringBuilder.Length < 8388608)
                {
                    return ToMemoryStreamReader(refStringBuilder);
                }

                // If total length of the StringReader is bigger than threshold, create Temp file and dump the StringBuilder to File.
                refStringBuilder = XmlHelper.RemoveInvalidChars(refStringBuilder);
                // The temp file is deleted when the stream closes, so the returned reader owns it
                // and must be disposed.
                FileStream tmpFileStream = new FileStream(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml"), FileMode.OpenOrCreate, FileSystemRights.Modify, FileShare.ReadWrite, 4089, FileOptions.DeleteOnClose);

                WriteStringBuilderByChunks(refStringBuilder, tmpFileStream);
                tmpFileStream.Seek(0, SeekOrigin.Begin);

                // The caller's builder is set to null through the ref parameter so the large
                // string can be collected.
                refStringBuilder = null;
                // To increase the performance, call GC to release the memory after refStringBuilder refereence is set to null.
                GC.Collect(); 
                return new StreamReader(tmpFileStream, UnicodeEncoding.Unicode);
            }
            return null;
        }

        /// <summary>
        /// Write StringBuilder to FileStream by chunks.
        /// </summary>
        /// <param name="stringBuilder">Input StringBuilder</param>
        /// <param name="fileStream">Output FileStream</param>
        private static void WriteStringBuilderByChunks(StringBuilder stringBuilder, FileStream fileStream)
        {
            int index = 0;
            // Writes in chunks of 8388608 chars so the full text is never copied into one string.
            // For example, 20000000 chars is written as two full chunks plus a remainder of
            // 3222784.
            int quotient = stringBuilder.Length / XmlHelper.ChunkSize;
            int remainder = stringBuilder.Length % XmlHelper.ChunkSize;
            string xmlChunk;
            for (; index < quotient; index++)
            {
                xmlChunk = stringBuilder.ToString(index * XmlHelper.ChunkSize, XmlHelper.ChunkSize);
                byte[] bytes = UnicodeEncoding.Unicode.GetBytes(xmlChunk);
                fileStream.Write(bytes, 0, bytes.Length);
            }
            if (remainder > 0)
            {
                xmlChunk = stringBuilder.ToString(index * XmlHelper.ChunkSize, remainder);
                byte[] bytes = UnicodeEncoding.Unicode.GetBytes(xmlChunk);
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }

        public static string[] InvalidFileNameCharacters = Path.GetInvalidFileNameChars().Select(q => q.ToString()).ToArray();
        public static string[] InvalidPathCharacters = Path.GetInvalidPathChars().Select(q => q.ToString()).ToArray();

        public static void ExecuteOnSelectColumnHeadersCommand()
        {
            EditColumnDlg editColumnDlg = EditColumnDlg.GetInstance();
            editColumnDlg.Owner = (MainWindow)Application.Current.MainWindow;
            editColumnDlg.ShowDialog();
        }

        public static string DependencyArrayToString(IComponentDependency[] dependencies)
        {
            string _dependencyProducts = string.Empty;
            if(dependencies != null)
            {
                foreach (IComponentDependency item in dependencies)
                {
                    // The separator is the literal "/n;", not a newline.
                    _dependencyProducts += $"{item.DisplayName}/n;";
                }
            }
           
            return _dependencyProducts;
        }

        public static string AdvisoriesArrayToString(CDSPlusDoc[] docs)
        {
            string _Advisories = string.Empty;
            if(docs != null)
            {
                foreach (CDSPlusDoc item in docs)
                {
                    _Advisories += $"{item.FullTitle}/n;";
                }
            }
            return _Advisories;
        }

        public static string CreateOSFriendlyName(string releaseID, string description, string architecture, string id, string build)
        {
            // Edit OS Description for Windows Embedded.
            // These OS have a different description(Microsoft Windows 7) shared with Win7 Pro/Ent
            // so we add qualifier "Embedded" so the users will distinguish it from the Pro/Enterprise.
            if (id == "4126" || id == "4127")
            {
                description = EmbeddedWin7Name;
            }
            else if (id == "4170")
            {
                description = EmbeddedWin81Name;
            }

            string architectureHandler = "(" + architecture + "-bit)";
            // From the Windows 11 build onward the bit suffix is dropped, and only ARM is marked.
            if (int.TryParse(build, out int buildInt) && buildInt >= OsWin11.WIN11_INIT_BUILDID)
            {
                architectureHandler = architecture.Contains("ARM") ? "(ARM)" : string.Empty; 
            }

            if (!string.IsNullOrEmpty(releaseID))
            {
                return string.Format("{0} version {1} {2}", description, releaseID, architectureHandler);
            }
            else
            {
                return string.Format("{0} {1}", description, architectureHandler);
            }
        }

        /// <summary>
        /// Returns a unique name that doesn't yet exist on the given path.
        /// </summary>
        /// <param name="path">The parent path.</param>
        /// <param name="name">The beginning of the new file name.</param>
        /// <param name="extension">Must include the '.' before the extension.</param>
        /// <returns>a unique file name</returns>
        public static string GetNumberedFileName(string path, string name, string extension)
        {
            char[] fullStop = new[] { '.' };
            var cleanExtension = string.IsNullOrEmpty(extension) ? string.Empty : extension.TrimStart(fullStop);
            var fileName = string.Format("{0}.{1}", name, cleanExtension);
            int count = 0;
            while (File.Exists(Path.Combine(path, fileName))
                || Directory.Exists(Path.Combine(path, fileName)))
            {
                count++;
                fileName = string.Format("{0}({1}).{2}", name, count, cleanExtension);
            }
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Checks the .NET Framework Assembly (DLL or EXE) signing with X509Certificated
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>IsSignedAssemblyCheck status</returns>
        public static bool IsSignedAssemblyCheck(string filename)
        {
            bool _status = false;
            bool _certIssuerStatus = false;
            X509Certificate2 _certificate = null;
            try
            {
                // The signature over the file's content is verified first; the certificate read
                // below is only the one the file carries.
                if (!WinTrust.VerifyEmbeddedSignature(filename))
                {
                    return false;
                }

                _certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(filename));

                // Check DLL specific public key certificate
                foreach (string publisher in IMAGEPAL_REFERENCE_PUBLISHERS)
                {
                    if (_certificate.Subject.Contains("O=" + publisher, StringComparison.CurrentCultureIgnoreCase))
                    {
                        _certIssuerStatus = true;
                        break;
                    }
                }

                if (_certIssuerStatus)
                {
                    // Check is the blobs signed with CA generated certification
                    X509Chain certChain = new X509Chain();
                    // In offline repository mode, revocation is not checked.
                    certChain.ChainPolicy.RevocationMode = Settings.Default.UseRepository ?
                                                        X509RevocationMode.NoCheck : X509RevocationMode.Online; // when offline use repo, no need to check certification revocation list.
                    certChain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;

                    // Ping CRL online and check is CRL back(Certification Revocation List).
                    // If the customer is Online mode, Build will ping the CRL 
                    // If the customer can't connect to Online for ping cause of block, return false and "Offline" status
                    _status = certChain.Build(_certificate);
                    if (!_status)
                    {
                        var chainStatuses = certChain.ChainStatus;
                        if (chainStatuses != null)
                        {
                            _status = chainStatuses.Any(s => s.Status == X509ChainStatusFlags.OfflineRevocation);
                            foreach (X509ChainStatus chainStatus in chainStatuses)
                            {
                                // Only a failure caused by OfflineRevocation is forgiven; any
                                // other chain error still returns false.
                                if ((chainStatus.Status & ~(X509ChainStatusFlags.OfflineRevocation | X509ChainStatusFlags.RevocationStatusUnknown)) != 0)
                                {
                                    _status = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    _status = false;
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                Console.WriteLine("File {0}", filename);
                Console.WriteLine("Error {0} : {1}", e.GetType(), e.Message);
                Console.WriteLine("Couldn't parse the certificate. Be sure it is a X.509 certificate");
                _status = false;
            }
            catch (Exception e)
            {
                Console.WriteLine("File {0}", filename);
                Console.WriteLine("Error {0} : {1}", e.GetType(), e.Message);
                _status = false;
            }

            return _status;
        }

        /// <summary>Send message for sending updates about the progress of the new GetDriversAPI</summary>
        public static void SendNoninteractiveProgressMessage(string message, double step = NoninteractiveProgressMessage.GO_TO_MAX_VALUE, string title = null)
        {
            NoninteractiveProgressMessage msg = new NoninteractiveProgressMessage(message, step, title);
            WeakReferenceMessenger.Default.Send(msg);
        }

        /// <summary>
        /// Implement helper (extension method-typo overload name) for dependency property of visual tree children
        /// </summary>
        /// <typeparam name="T">Type name of dependency object</typeparam>
        /// <param name="depObj">Dependency object</param>
        /// <returns>Null or the found one dependency object</returns>
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                if (child is T _resultT)
                {
                    return _resultT;
                }

                T childOfChild = GetChildOfType<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Normalizes the path to previously selected folders to detect same folder that differ only in case.
        /// </summary>
        /// <param name="path">The path to normalize.</param>
        /// <returns></returns>
        public static string NormalizePath(string path)
        {
            return Path.GetFullPath(new Uri(path).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToLowerInvariant();
        }

        /// <summary>
        /// Check if the osDescriptionDisplay has a OS Branch that ends with the word LTSB or LTSC
        /// </summary>
        /// <param name="osDescriptionDisplay"></param>
        /// <returns>true if a OS Branch was found</returns>
        public static bool IsLongTermSupportBranch(string osDescriptionDisplay)
        {
            // Substring test, so "LTSC" anywhere in the text matches, not only at the end.
            return osDescriptionDisplay.ContainsAny(_longtermOsBranches);
        }

        // Comprehensive empty check for :
        // Silent/Noninteractive mode BIOS Password Validation
        public static bool ValidateBiosPasswordFileForSilentMode(string biosPwdFilePath, bool requireBiosCredentials)
        {
            if (!Settings.Default.Silent && !Settings.Default.Noninteractive)
            {
                // The application is running in GUI mode
                return true;
            }

            // BIOS credentials are not required for the tests that were requested
            if (!requireBiosCredentials)
            {
                return true;
            }

            // Check if the BIOS Password was provided through a file
            bool hasPasswordFile = !string.IsNullOrEmpty(biosPwdFilePath);

            // Check if the BIOS Password was provided through environment variable
            bool hasEnvironmentPassword = Settings.Default.UseBIOSPwdEnv &&
                                        !string.IsNullOrEmpty(Settings.Default.BIOSPwdEnv);

            // Check if the BIOS Password was provided through data parameter
            bool hasDataPassword = Settings.Default.UseBIOSPwdData &&
                                 !string.IsNullOrEmpty(Settings.Default.BIOSPwdData);

            // At least one source of password must be provided
            if (!hasPasswordFile && !hasEnvironmentPassword && !hasDataPassword)
            {
                Logger.Default.WriteLine("BIOS password is required but was not provided.");
                return false;
            }

            // Validate BIOS Password File if it was provided
            if (hasPasswordFile)
            {
                // Check if the file exists
                if (!File.Exists(biosPwdFilePath))
                {
                    Logger.Default.WriteLine("BIOS password file does not exist: " + biosPwdFilePath);
                    return false;
                }

                // Check if the file is empty
                FileInfo fileInfo = new FileInfo(biosPwdFilePath);
                if (fileInfo.Length == 0)
                {
                    Logger.Default.WriteLine("BIOS password file is empty: " + biosPwdFilePath);
                    return false;
                }
            }

            // Validate BIOS Password from environment variable if it was provided
            if (hasEnvironmentPassword)
            {
                // Decode Base64 string and check if it is empty
                try
                {
                    byte[] buffer = Convert.FromBase64String(Settings.Default.BIOSPwdEnv);
                    if (buffer.Length == 0)
                    {
                        Logger.Default.WriteLine("BIOS password from environment variable is empty after decoding.");
                        return false;
                    }
                }
                catch (FormatException ex)
                {
                    Logger.Default.WriteLine("BIOS password from environment variable is not valid base64 format.");
                    Logger.Default.WriteLine("Error: " + ex.Message);
                    return false;
                }
            }

            // Validate BIOS Password from data parameter if it was provided
            if (hasDataPassword)
            {
                // Decode Base64 string and check if it is empty
                try
                {
                    byte[] buffer = Convert.FromBase64String(Settings.Default.BIOSPwdData);
                    if (buffer.Length == 0)
                    {
                        Logger.Default.WriteLine("BIOS password data is empty after decoding.");
                        return false;
                    }
                }
                catch (FormatException ex)
                {
                    Logger.Default.WriteLine("BIOS password data is not valid base64 format.");
                    Logger.Default.WriteLine("Error: " + ex.Message);
                    return false;
                }
            }

            return true;
        }
    }
}
