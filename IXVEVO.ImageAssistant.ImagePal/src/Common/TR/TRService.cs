/*
 * Loads system-configuration XML, checks that it is valid, and decides whether a target
 * configuration and a reference configuration can be compared. Derived classes supply the current
 * computer's configuration as a StreamReader. XmlGeneralInfo parses either side into
 * TargetGeneralInfo or ReferenceGeneralInfo, and on the reference side it also loads solutions
 * from the same data. CanCompare checks the two keys in a fixed order: system ID, OS architecture,
 * then OS version. The remaining helpers compare dotted version strings and slash-separated dates
 * part by part, detect Microsoft providers, and escape values for quoted SQL-style string literals
 * and LIKE patterns.
 */
using System;
using System.Data;
using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    public abstract class TRService : ITRService
    {
        /// <summary>
        /// Matched as a case-sensitive substring by IsProviderMicrosoft, as is the publisher ID
        /// below.
        /// </summary>
        public const string StrMicrosoft = "Microsoft";
        public const string MicrosoftPublisherId = "8wekyb3d8bbwe";

        /// <summary>
        /// This is the base class for all TRService classes. A TRService class is responsible for
        /// putting the system information into some type of stream, whether that be a memory
        /// stream or a file stream or whatever. This class is also responsible for validating that
        /// stream.
        /// </summary>
        public abstract StreamReader GetThisComputerConfig();

        /// <summary>
        /// Returns the general info of the target CVA details
        /// </summary>
        public TRGeneralInfo TargetGeneralInfo
        {
            get;
            // Only XmlGeneralInfo assigns this, and it may assign the same instance that
            // ReferenceGeneralInfo holds.
            private set;
        }

        /// <summary>
        /// Returns the general info of the reference CVA details
        /// </summary>
        public TRGeneralInfo ReferenceGeneralInfo
        {
            get;
            private set;
        }


        /// <summary>
        /// The default TRService instance
        /// </summary>
        public static ITRService Default
        {
            get;
            // Only derived classes can assign the shared instance.
            protected set;
        }

        /// <summary>
        /// Set a valid XML string for reading general info like SP full ver, title,
        /// MachineModel, MachineSeries, and MachineFamily
        /// </summary>
        /// <param name="isTarget">True if this is a target else this is a reference</param>
        /// <param name="source">Source of the expected XML</param>
        /// <param name="xml">The XML string</param>
        /// <param name="error">Error msg if any errors occur</param>
        /// <param name="errorInTarget">
        /// If any errors occur, which CVA details cannot be got, target or reference
        /// </param>
        /// <param name="isTargetSameAsReference">
        /// whether target is same as reference, and so the general info is same
        /// </param>
        /// <returns>True if success</returns>
        public bool XmlGeneralInfo( bool isTarget
                                  , TRConfiguration.Source source
                                  , StreamReader xml
                                  , out string error
                                  , out bool errorInTarget
                                  , bool isTargetSameAsReference = false
        )
        {
            error = string.Empty;
            // Set up front so that any failure below reports the side being loaded; nothing later
            // in the method changes it.
            errorInTarget = isTarget;

            try
            {
                using (DataSet d = XmlHelper.LoadConfig(xml, "/ImagePal"))
                {
                    // LoadConfig returning null or a set with no tables counts as invalid XML.
                    if (d == null || d.Tables.Count <= 0)
                    {
                        error = Resources.Strings.ERROR_INVALID_CONFIG_XML;
                        return false;
                    }

                    // The view covers the first table's current rows, with no filter and no sort.
                    using (DataView dv = new DataView(d.Tables[0],
                                                      string.Empty, string.Empty,
                                                      DataViewRowState.CurrentRows))
                    {
                        if (isTarget)
                        {
                            TargetGeneralInfo = new TRGeneralInfo(dv, source);
                            // Both properties then share one instance. This happens before the
                            // version check, so both stay assigned even when the check fails.
                            if (isTargetSameAsReference)
                            {
                                ReferenceGeneralInfo = TargetGeneralInfo;
                            }

                            // Configurations with an XmlVersion below 2 are rejected, but the
                            // parsed info stays stored in the property.
                            if (TargetGeneralInfo.XmlVersion < 2)
                            {
                                error = Resources.Strings.ERROR_INVALID_CONFIG_XML;
                                return false;
                            }
                        }
                        else
                        {
                            ReferenceGeneralInfo = new TRGeneralInfo(dv, source);
                            if (isTargetSameAsReference)
                            {
                                TargetGeneralInfo = ReferenceGeneralInfo;
                            }

                            if (ReferenceGeneralInfo.XmlVersion < 2)
                            {
                                error = Resources.Strings.ERROR_INVALID_CONFIG_XML;
                                return false;
                            }

                            // Solutions are loaded only for a reference, and only after its
                            // version check passes. Solutions.GetAll receives the same view and
                            // the same reader.
                            Solutions.GetAll(dv, xml);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a false return with its message; properties assigned
                // before the throw keep their values.
                error = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the XML output is valid
        /// </summary>
        /// <param name="xml">XML that generated from the WBEM and/or file</param>
        /// <param name="error">Error message</param>
        /// <returns>True if the XML is valid</returns>
        public bool IsValid(StreamReader xml, out string error)
        {
            error = string.Empty;

            try
            {
                // Only the /ImagePal/SystemInfo/System part is loaded. A missing table, or a null
                // sorted view from InfoSystem.GetDataView, means there is not enough data.
                using (DataSet d = XmlHelper.LoadConfig(xml, "/ImagePal/SystemInfo/System"))
                {
                    if (d == null || d.Tables.Count <= 0)
                    {
                        error = Resources.Strings.ERROR_NOT_ENOUGH_DATA;
                        return false;
                    }

                    if (InfoSystem.GetDataView(d, "SystemID ASC, BiosVersion ASC") == null)
                    {
                        error = Resources.Strings.ERROR_NOT_ENOUGH_DATA;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Only the first mismatch is reported. errFmt receives three arguments: the field label,
        /// the target value and the base value. For example, SystemIDs that differ produce an
        /// error, and architecture and OS version are not checked.
        /// </summary>
        public bool CanCompare(TRKey targetKey, TRKey baseKey, string errFmt,
                               out string error)
        {
            error = string.Empty;

            if (targetKey.SystemID != baseKey.SystemID)
            {
                error = string.Format(errFmt, Resources.Strings.SYSTEM_ID,
                                      targetKey.SystemID, baseKey.SystemID);
            }
            else if (targetKey.OSArchitecture != baseKey.OSArchitecture)
            {
                error = string.Format(errFmt, Resources.Strings.OS_ARCHITECTURE,
                                      targetKey.OSArchitectureDisplay, baseKey.OSArchitectureDisplay);
            }
            else if (targetKey.OSVersion != baseKey.OSVersion)
            {
                // This branch runs only when the OS version strings differ. Major and minor must
                // match after trimming. "6.1.7601" against "10.0.19045" fails. "10.0.19045"
                // against "10.0.22631" passes unless the silent-reference rule below applies. A
                // version with fewer than two parts always fails here.
                string[] targetOsVerParts = targetKey.OSVersion.Split('.');
                string[] baseOsVerParts = baseKey.OSVersion.Split('.');

                if (targetOsVerParts.Length < 2 || baseOsVerParts.Length < 2
                    || targetOsVerParts[0].Trim() != baseOsVerParts[0].Trim()
                    || targetOsVerParts[1].Trim() != baseOsVerParts[1].Trim()
                    || IsMismatchedOsVerInSilentLocalRef(targetOsVerParts, baseOsVerParts)
                )
                {
                    error = string.Format(errFmt,
                                          Resources.Strings.OS_VERSION,
                                          targetKey.OSVersion + " (" + targetKey.OSDescriptionDisplay + ")",
                                          baseKey.OSVersion + " (" + baseKey.OSDescriptionDisplay + ")");
                }
            }

            return string.IsNullOrEmpty(error);
        }

        private bool IsMismatchedOsVerInSilentLocalRef(string[] targetOsVerParts, string[] baseOsVerParts)
        {
            // In silent mode with a reference file path, the third part, compared untrimmed, must
            // also match, so "10.0.19045" against "10.0.22631" becomes a mismatch.
            return Settings.Default.Silent
                   && !AppParam.ReferenceFilePath.IsNullOrEmpty()
                   && targetOsVerParts.Length >= 3 && baseOsVerParts.Length >= 3
                   && targetOsVerParts[2] != baseOsVerParts[2];
        }


        public bool CanCompare(StreamReader xmlTarget, StreamReader xmlReference,
                               string errFmt, out string error)
        {
            TRKey targetKey, baseKey;
            // The target key is read under the AnalyzeImage workflow and the reference key under
            // Unknown; the outcome then comes from the key overload.
            TRKey.Get(xmlTarget, out targetKey, WorkFlowType.AnalyzeImage);
            TRKey.Get(xmlReference, out baseKey, WorkFlowType.Unknown);

            return CanCompare(targetKey, baseKey, errFmt, out error);
        }

        /// <summary>
        /// Returns the sign of an ordinal comparison, which can have any magnitude. The shorter of
        /// each pair of parts is left-padded with zeros, so digit-only parts order numerically. For
        /// "1.10" against "1.9", "9" becomes "09", and "10" &gt; "09" gives a positive result.
        /// Padding changes only the local split arrays.
        /// </summary>
        public int CompareVersion(string str1, string str2, bool ignoreMissingVerParts = false)
        {
            string[] verParts = str1.Split('.');
            string[] baseVerParts = str2.Split('.');

            int checkLength = (verParts.Length > baseVerParts.Length) ? baseVerParts.Length : verParts.Length;

            for (int i = 0; i < checkLength; i++)
            {
                if (verParts[i].Length > baseVerParts[i].Length)
                {
                    baseVerParts[i] = new string('0', verParts[i].Length - baseVerParts[i].Length) + baseVerParts[i];
                }
                else if (baseVerParts[i].Length > verParts[i].Length)
                {
                    verParts[i] = new string('0', baseVerParts[i].Length - verParts[i].Length) + verParts[i];
                }

                int compareResult = string.Compare(verParts[i],
                                                   baseVerParts[i],
                                                   StringComparison.Ordinal);
                if (0 != compareResult)
                {
                    return compareResult;
                }
            }

            // When the shared parts are equal, the longer version is greater. "1.2" against
            // "1.2.0" returns -1, or 0 when ignoreMissingVerParts is true.
            if (verParts.Length == baseVerParts.Length || ignoreMissingVerParts)
            {
                return 0;
            }

            return (verParts.Length > baseVerParts.Length) ? 1 : -1;
        }

        public int CompareDate(string dt1, string dt2)
        {
            string[] dates = dt1.Split('/');
            string[] baseDates = dt2.Split('/');

            int dt1Length = dates.Length;
            int dt2Length = baseDates.Length;
            int result = 0;

            // A date with more slash-separated parts counts as greater, whatever the part values
            // are.
            if (dt1Length > dt2Length)
            {
                return 1;
            }
            else if (dt1Length < dt2Length)
            {
                return -1;
            }

            // The third part is compared first, then the first, then the second, which orders
            // month/day/year strings by year, month, day. Parts past the third are ignored. Parts
            // are compared as raw ordinal strings and, unlike in CompareVersion, are not padded.
            if (dt1Length >= 3)
            {
                result = string.CompareOrdinal(dates[2], baseDates[2]);
                if (result != 0)
                {
                    return result;
                }

                result = string.CompareOrdinal(dates[0], baseDates[0]);
                if (result != 0)
                {
                    return result;
                }

                result = string.CompareOrdinal(dates[1], baseDates[1]);
                if (result != 0)
                {
                    return result;
                }

                return 0;
            }

            // With fewer than three parts, they are compared from last to first. An empty string
            // splits into one empty part.
            for (int i = dt1Length - 1; i >= 0; i--)
            {
                result = string.CompareOrdinal(dates[i], baseDates[i]);
                if (result != 0)
                {
                    return result;
                }
            }

            // Reaching this point means every part was equal, so result is 0.
            return result;
        }

        public bool IsProviderMicrosoft(string provider)
        {
            // The provider must not be null. The match is case-sensitive, so "microsoft" alone
            // does not match StrMicrosoft.
            return provider.Contains(StrMicrosoft) || provider.Contains(MicrosoftPublisherId);
        }

        /// <summary>
        /// escape a string for using as a Sql string value
        /// </summary>
        /// <param name="str">input string</param>
        /// <returns>escaped string</returns>
        public string EscSqlValue(string str)
        {
            // Doubling each single quote keeps the value inside a quoted literal, so "it's"
            // becomes "it''s".
            return str.Replace("'", "''");
        }

        /// <summary>
        /// escape a string for ues as a Sql LIKE string value
        /// </summary>
        /// <param name="str">input string</param>
        /// <returns>escaped string</returns>
        public string EscSqlLikeValue(string str)
        {
            // Quotes are escaped first. "[" is bracketed before the other characters, because
            // otherwise the brackets added for "_", "%" and "*" would be escaped again. For
            // example, "a_b%" becomes "a[_]b[%]".
            return EscSqlValue(str).Replace("[", "[[]")
                             .Replace("_", "[_]")
                             .Replace("%", "[%]")
                             .Replace("*", "[*]");
        }

        public void GetProductIDUsingProductName(string productId)
        {
            // Only stores the given value as the ProductId of TRKey.ThisComputer; no lookup by
            // product name happens here.
            TRKey.ThisComputer.ProductId = productId;
        }
    }
}
