/*
 * Builds and reads a side-by-side comparison of system information between a target report and a
 * reference (base) report, both read as XML. Compare loads the System node of each report into
 * data views and picks the reference BIOS date that fits the target's BIOS family. It then adds
 * one row per property to the shared results table DT, in a fixed order that later steps rely on.
 * GetRecommendations must run after Compare: it settles the BIOS rows and their solutions with
 * HandleMultiBIOSes, then applies knowledge-base BIOS entries to the BIOS Version and BIOS Date
 * rows and sets OverallResult. GetSummary and BIOSVersions read the finished table for display and
 * HTML output, while static helpers query WMI and the registry of the local machine for a product
 * name and a default capture file name.
 */
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

using System;
using System.Data;
using System.IO;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    public class TRSystemInfo : TRBase
    {
        #region Constants

        /// <summary>
        /// Column names of the results table DT: the property label, the target (customer) value
        /// and the base (reference) value. Rows are found by matching their label in COL_PROPERTY.
        /// </summary>
        public const string COL_PROPERTY = "Property";
        public const string COL_TARGET_SYSTEM = "CustomerSystem";
        public const string COL_BASE_SYSTEM = "BaseSystem";

        /// <summary>
        /// Labels stored in COL_PROPERTY, one per row. FindRow, ResultRow and the recommendation
        /// methods match rows by exact string equality against these, so changing a value changes
        /// which rows those methods find.
        /// </summary>
        public const string PROP_NAME_COMPUTER_NAME = "Computer Name";
        public const string PROP_NAME_PRODUCT_NAME = "Product Name";
        public const string PROP_NAME_SYSTEM_ID = "System ID";
        /// <summary>
        /// This label is also the source column name in Compare's mapping, as are the UEFI and
        /// Features labels, so it has to match the XML element name as well.
        /// </summary>
        public const string PROP_NAME_SERIAL_NUMBER = "SerialNumber";
        public const string PROP_NAME_SYSTEM_FAMILY = "System Family";
        public const string PROP_NAME_SKU_NUMBER = "SKU Number";
        public const string PROP_NAME_BIOS_VERSION = "BIOS Version";
        public const string PROP_NAME_BIOS_VERSION2 = "BIOS Version 2";
        public const string PROP_NAME_BIOS_FAMILY = "BIOS Family";
        public const string PROP_NAME_BIOS_DATE = "BIOS Date";
        public const string PROP_NAME_TOTAL_MEMORY = "Total Memory (RAM)";
        public const string PROP_NAME_OS_DESCRIPTION = "OS Description";
        public const string PROP_NAME_OS_VERSION = "OS Version";
        public const string PROP_NAME_OS_BUILD_NUMBER = "OS Build Number";
        public const string PROP_NAME_OS_ARCHITECTURE = "OS Architecture";
        public const string PROP_NAME_SERVICE_PACK = "Service Pack";
        public const string PROP_NAME_EDITION_ID = "Edition ID";
        public const string PROP_NAME_RELEASE_ID = "Release ID";
        public const string PROP_NAME_DISPLAY_VERSION = "Display Version";
        public const string PROP_NAME_OS_UI_LANGUAGE = "OS UI Language";
        public const string PROP_NAME_UEFI = "UEFI";
        public const string PROP_NAME_CONNECTED_STANDBY = "Connected Standby";
        public const string PROP_NAME_FEATURES = "Features";

        /// <summary>
        /// Marker between the BIOS family and the version number in a free-form BIOS string, e.g.
        /// "Q78 Ver. 01.02.03". AdjustedBiosVersion2 rewrites other spellings to it, and
        /// GetBiosFamily and VersionFromFreeFormBIOSString split on it.
        /// </summary>
        private const string VER = "Ver.";

        #endregion //constants

        #region Properties

        /// <summary>
        /// Filled from the target XML by LoadMiscTargetInfo at the end of a successful Compare.
        /// They keep their previous values when Compare returns early.
        /// </summary>
        public InfoSystemSecureBoot SecureBoot { get; private set; }
        public InfoTPM TPM { get; private set; }
        public InfoDotNet DotNetFramework { get; private set; }
        /// <summary>
        /// Set while the BIOS Version 2 row is added: the target's free-form BIOS string after
        /// AdjustedBiosVersion2, and the family prefix of each side. Compare clears BIOSVersion2Raw
        /// before building rows, and HandleMultiBIOSes reads both families.
        /// </summary>
        public string BIOSVersion2Raw { get; private set; }
        public string BaseBIOSFamily { get; private set; }
        public string TargetBIOSFamily { get; private set; }

        #endregion //properties

        #region Methods: TRBASE Overrides

        /// <summary>
        /// Compare System Information between two result sets:
        /// - Target's BIOS/SSM Version/Serial Number
        ///   Compare Win10 Version and Release ID
        /// - UEFI, Connected Standby, Secure Boot.
        /// </summary>
        /// <param name="xmlTarget"></param>
        /// <param name="xmlReference"></param>
        /// <param name="error"></param>
        /// <param name="errorInTarget"></param>
        /// <param name="param"></param>
        /// <param name="callbacks"></param>
        /// <returns></returns>
        public override bool Compare(StreamReader xmlTarget,
            StreamReader xmlReference, out string error, out bool errorInTarget, Object param = null, CompareCallbacks callbacks = null)
        {
            error = string.Empty;

            Logger.Default.WriteLine("Analyzing System information");

            // errorInTarget stays true while the target loads and is cleared just before the
            // reference loads. An exception thrown by either load is therefore blamed on the
            // report being read when it occurred.
            errorInTarget = true;
            DataSet sysInfoTarget;
            DataSet sysInfoBase;
            try
            {
                // Both reports are read from the same XPath. A null or table-less result counts as
                // not enough data rather than as an exception.
                sysInfoTarget = XmlHelper.LoadConfig(xmlTarget, "/ImagePal/SystemInfo/System");
                if (sysInfoTarget == null || sysInfoTarget.Tables.Count <= 0)
                {
                    error = Strings.ERROR_NOT_ENOUGH_DATA;
                    return false;
                }

                errorInTarget = false;
                sysInfoBase = XmlHelper.LoadConfig(xmlReference, "/ImagePal/SystemInfo/System");
                if (sysInfoBase == null || sysInfoBase.Tables.Count <= 0)
                {
                    error = Strings.ERROR_NOT_ENOUGH_DATA;
                    return false;
                }
            }

            catch (Exception e)
            {
                error = e.Message;
                return false;
            }

            // The views are sorted by SystemID and then BiosVersion, and every later step reads
            // only the first row of each view. With several System entries, the lowest one in that
            // order is compared.
            DataView dvTarget = InfoSystem.GetDataView(sysInfoTarget, "SystemID ASC, BiosVersion ASC");
            DataView dvBase = InfoSystem.GetDataView(sysInfoBase, "SystemID ASC, BiosVersion ASC");
            // NotifyGetDataView runs before the null checks below, so it can be handed a null
            // view.
            NotifyGetDataView(callbacks, dvTarget, dvBase);

            // A null view on either side stops the comparison, and errorInTarget names the side
            // that lacked data. The target is checked first.
            if (dvTarget == null)
            {
                errorInTarget = true;
                error = Strings.ERROR_NOT_ENOUGH_DATA;
                return false;
            }

            if (dvBase == null)
            {
                errorInTarget = false;
                error = Strings.ERROR_NOT_ENOUGH_DATA;
                return false;
            }
            // Without merging, each Compare starts a fresh table and resets OverallResult to Good.
            // With MergeDT set and a table already present, new rows are appended to it and the
            // previous overall result is kept.
            if (DT == null || !MergeDT)
            {
                OverallResult = CompareResultOverallType.Good;
                DT = CreateResultsTable();
            }

            // Pairs of row label and source column name. The order matters: BIOS Version 2 must
            // come before BIOS Version and BIOS Family. Adding its row sets the family properties
            // that the BIOS Family row copies, and HandleMultiBIOSes captures its value before
            // reaching the BIOS Version row.
            string[][] propNames = new string[][] 
            {
                new string[] { PROP_NAME_COMPUTER_NAME, "ComputerName" },
                new string[] { PROP_NAME_PRODUCT_NAME, "ProductName" },
                new string[] { PROP_NAME_SYSTEM_ID, "SystemID" },
                new string[] { PROP_NAME_SERIAL_NUMBER, PROP_NAME_SERIAL_NUMBER },
                new string[] { PROP_NAME_SYSTEM_FAMILY, "SystemFamily" },
                new string[] { PROP_NAME_SKU_NUMBER, "SKUNumber" },
                new string[] { PROP_NAME_BIOS_VERSION2, "BiosVersion2" },
                new string[] { PROP_NAME_BIOS_VERSION, "BiosVersion" },  //simple BIOS version
                new string[] { PROP_NAME_BIOS_FAMILY, "BiosFamily" },
                new string[] { PROP_NAME_BIOS_DATE, "BiosDate" },
                new string[] { PROP_NAME_TOTAL_MEMORY, "TotalMemory" },
                new string[] { PROP_NAME_OS_DESCRIPTION, "OSDescription" },
                new string[] { PROP_NAME_OS_VERSION, "OSVersion" },
                new string[] { PROP_NAME_OS_BUILD_NUMBER, "OSBuildNumber" },
                new string[] { PROP_NAME_OS_ARCHITECTURE, "OSArchitecture" },
                new string[] { PROP_NAME_SERVICE_PACK, "ServicePack" },
                new string[] { PROP_NAME_EDITION_ID, "EditionId" },
                new string[] { PROP_NAME_RELEASE_ID, "ReleaseId" },
                new string[] { PROP_NAME_DISPLAY_VERSION, "DisplayVersion" },
                new string[] { PROP_NAME_OS_UI_LANGUAGE, "UserUILanguage" },
                new string[] { PROP_NAME_UEFI, PROP_NAME_UEFI },
                new string[] { PROP_NAME_CONNECTED_STANDBY, "ConnectedStandby" },
                new string[] { PROP_NAME_FEATURES, PROP_NAME_FEATURES },
            };

            // Before adding any info to the system info table, the target system must be checked to see if it has the older
            // BIOS name "BIOS Version". In this case, we try the new "BIOS Version 2" field and process the BIOS version 
            // differently.
            BIOSVersion2Raw = null;
            // The target family is worked out from the raw BiosVersion2 column before any row
            // exists. Example: "Q78 ver. 01.02" becomes "Q78 Ver. 01.02" and yields family "Q78".
            // A missing column gives an empty string, which passes through both helpers to an
            // empty family.
            var biosFamily = GetBiosFamily(AdjustedBiosVersion2(GetBiosVersion(sysInfoTarget)));
            var biosDate = GetBiosDate(xmlReference, biosFamily);
            // A BIOS date taken from the reference UpdateInfo entries overwrites the base view's
            // BiosDate before rows are built. The BIOS Date row and its solutions are then
            // compared against the release that fits the target family.
            if (biosDate.IsNotNullOrEmpty())
            {
                dvBase[0]["BiosDate"] = biosDate;
            }
            // Every mapped property becomes one row, even when neither view has its column; such a
            // row keeps NotCompared and empty values.
            foreach (string[] field in propNames)
            {
                AddToSystemInfoTable(field[0], field[1], dvTarget, dvBase, true);
            }            
            // Runs last and only on success. The same target reader that LoadConfig read is handed
            // to each Serialize call in turn.
            LoadMiscTargetInfo(xmlTarget);
            return true;
        }

        /// <summary>
        /// Returns the BiosDate attribute of the reference UpdateInfo entry to use, or null. No
        /// entries give null, and a single entry is used whatever its family. With several entries,
        /// the first whose IsApplicable/BIOS element has a Family attribute equal (ordinal,
        /// case-sensitive) to targetBiosFamily wins, and null is returned when none match.
        /// </summary>
        private string GetBiosDate(StreamReader xmlStreamReader, string targetBiosFamily)
        {
            var updateInfos = XmlHelper.GetNodes(xmlStreamReader, "/ImagePal/SystemInfo/System/Solutions/UpdateInfo");
            if (updateInfos == null || updateInfos.Count == 0)
            {
                return null;
            }

            if (updateInfos.Count == 1)
            {
                // A missing BiosDate attribute yields null through the null-conditional chain.
                return updateInfos[0].Attributes?["BiosDate"]?.Value;
            }

            // If there is more than one update info present, it means there are multiple BIOS images that extended Overview refers to
            // - one for a BIOS that is applicable for the system in the base folder (technician's own system), identified by the BIOS family
            // - the other for each applicable BIOS
            // Solutions of which BIOS should be shown in System Information is based on the situation where the report is opened.
            foreach (XmlNode updateInfo in updateInfos)
            {
                // Entries without an IsApplicable child, or whose IsApplicable has no BIOS child,
                // are skipped and can never be chosen.
                var isApplicableElement = updateInfo.SelectSingleNode("IsApplicable"); 
                if (isApplicableElement != null)
                {
                    var biosOrSsmElement = isApplicableElement.SelectSingleNode("BIOS");
                    if (biosOrSsmElement != null && biosOrSsmElement.Attributes["Family"].Value == targetBiosFamily)
                    {
                        return updateInfo.Attributes?["BiosDate"]?.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the raw free-form BiosVersion2 value from the first row of the first table, not
        /// the BiosVersion column. It returns an empty string when there is no table, no row or no
        /// BiosVersion2 column, and a DBNull cell also converts to an empty string.
        /// </summary>
        private string GetBiosVersion(DataSet dataSet)
        {
            // Bios version must be kept in a temporay BIOS data member after retrieving value from dataset
            // in case that there is an alternate BIOS version available.
            if (dataSet == null || dataSet.Tables.Count <= 0 || dataSet.Tables[0].Rows.Count <= 0 || !dataSet.Tables[0].Columns.Contains("BiosVersion2"))
            {
                return string.Empty;
            }
            return dataSet.Tables[0].Rows[0]["BiosVersion2"].ToString();
        }

        /// <summary>
        /// Each Serialize call gets the same target reader in sequence: secure boot, then TPM, then
        /// .NET. All three properties are replaced on every call.
        /// </summary>
        private void LoadMiscTargetInfo(StreamReader xmlTarget)
        {
            SecureBoot = InfoSystemSecureBoot.Serialize(xmlTarget);
            TPM = InfoTPM.Serialize(xmlTarget);
            DotNetFramework = InfoDotNet.Serialize(xmlTarget);
        }

        /// <summary>
        /// Marks the BIOS rows out of date for a knowledge-base Update entry. A BIOS Version or
        /// BIOS Date row is skipped if comparing target to KB gives zero or more, or if the base is
        /// present and compares unequal to the KB value. So only a base matching the KB release can
        /// flag a target that sorts below it. Example: KB version 01.05, base 01.05, target 01.03
        /// flags the row; base 01.04 does not.
        /// </summary>
        private void SetUpdateRecommendation(string kbBIOSVersion, string kbBIOSDate, KnowledgeBase.KBInfo kbInfo)
        {
            foreach (DataRow row in DT.Rows)
            {
                string propName = row[COL_PROPERTY].ToString();
                if(string.IsNullOrEmpty(propName)
                   || ( propName != PROP_NAME_BIOS_VERSION && propName != PROP_NAME_BIOS_DATE)) {
                    continue;
                }
                // An empty KB version or date turns off that half of the filter.
                // GetRecommendations never passes an entry where both are empty.
                if (!string.IsNullOrEmpty(kbBIOSVersion)) 
                { 
                    string valueTarget = row[COL_TARGET_SYSTEM].ToString();
                    if (!string.IsNullOrEmpty(valueTarget) && TRSrv.CompareVersion(valueTarget, kbBIOSVersion, false) >= 0) {
                        continue;
                    }
                    string valueReference = row[COL_BASE_SYSTEM].ToString();
                    if (!string.IsNullOrEmpty(valueReference) && TRSrv.CompareVersion(valueReference, kbBIOSVersion, false) != 0)
                    {
                        continue;
                    }
                }
                if (!string.IsNullOrEmpty(kbBIOSDate))
                {
                    string valueTarget = row[COL_TARGET_SYSTEM].ToString();
                    if (!string.IsNullOrEmpty(valueTarget) && TRSrv.CompareDate(valueTarget, kbBIOSDate) >= 0)
                    {
                        continue;
                    }
                    string valueReference = row[COL_BASE_SYSTEM].ToString();
                    if (!string.IsNullOrEmpty(valueReference) && TRSrv.CompareDate(valueReference, kbBIOSDate) != 0)
                    {
                        continue;
                    }
                }

                // OverallResult is assigned outright, not combined, so the last matching row and
                // entry decide it. NotSet leaves the row's recommendation alone, but the comments
                // below are still copied.
                if (kbInfo.Type != KnowledgeBase.KnowledgeType.NotSet)
                {
                    var isCritical = kbInfo.Type == KnowledgeBase.KnowledgeType.Critical;
                    RecommendationRowMethods.RecommendationOutOfDate(row, isCritical);
                    OverallResult = isCritical ? CompareResultOverallType.Red : CompareResultOverallType.Yellow;
                    // The BIOS Date row is flagged together with whichever BIOS row matched, so
                    // version and date show the same state. When the date row itself is being
                    // visited, FindRow returns that same row.
                    DataRow dateRowInTable = FindRow(PROP_NAME_BIOS_DATE);
                    if (dateRowInTable != null)
                    {
                        RecommendationRowMethods.RecommendationOutOfDate(dateRowInTable, isCritical);
                    }
                }
                // KB comments go on the matched row and are mirrored onto the BIOS Date row.
                if (!string.IsNullOrEmpty(kbInfo.Comments))
                {
                    row["RecommendationComments"] = kbInfo.Comments;
                    DataRow bioDateRow = FindRow(PROP_NAME_BIOS_DATE);
                    if (bioDateRow != null)
                    {
                        bioDateRow["RecommendationComments"] = kbInfo.Comments;
                    }
                }
            }
        }

        /// <summary>
        /// Handles knowledge-base Remove entries that name one BIOS release; only Recommended or
        /// Critical entries act. A BIOS Version row qualifies when the KB version compares equal to
        /// the target version. A BIOS Date row qualifies when the KB date compares equal to the
        /// target date. All other rows are skipped.
        /// </summary>
        private void SetRemoveRecommendation(string kbBIOSVersion, string kbBIOSDate, KnowledgeBase.KBInfo kbInfo)
        {
            
            if(kbInfo.Type != KnowledgeBase.KnowledgeType.Recommended
               && kbInfo.Type != KnowledgeBase.KnowledgeType.Critical)
              return;

            foreach (DataRow row in DT.Rows)
            {
                string propName = row[COL_PROPERTY].ToString();
                if(string.IsNullOrEmpty(propName) ||
                   ( propName != PROP_NAME_BIOS_VERSION && propName != PROP_NAME_BIOS_DATE)) {
                    continue;
                }
                string valueReference = row[COL_BASE_SYSTEM].ToString();
                string valueTarget = row[COL_TARGET_SYSTEM].ToString();
                if (propName == PROP_NAME_BIOS_VERSION)
                {
                    if (TRSrv.CompareVersion(kbBIOSVersion, valueTarget, false) != 0) {
                        continue;
                    }
                }
                else if (TRSrv.CompareDate(kbBIOSDate, valueTarget) != 0)
                {
                    continue;
                }

                // Only rows that already carry a Yellow or Red recommendation are changed. A row
                // with no recommendation stays as it is even when the release matches. The cell
                // must hold an int for this cast.
                var recommendation = (int)row[nameof(CompareResultDataItem.Recommendation)];
                if (recommendation ==(int)RecommendationType.Yellow 
                    || recommendation == (int)RecommendationType.Red) {

                    // Critical entries mark both BIOS rows as a critical update. Recommended
                    // entries only set OverallResult to Yellow and copy comments.
                    var isCritical = kbInfo.Type == KnowledgeBase.KnowledgeType.Critical;

                    OverallResult = isCritical
                        ? CompareResultOverallType.Red
                        : CompareResultOverallType.Yellow;
                   
                    if (isCritical)
                    {
                        RecommendationRowMethods.RecommendationCriticalUpdate(row);

                        DataRow dateRowInTable = FindRow(PROP_NAME_BIOS_DATE);
                        if (dateRowInTable != null)
                        {
                            RecommendationRowMethods.RecommendationCriticalUpdate(dateRowInTable);
                        }
                    }
                    if (!string.IsNullOrEmpty(kbInfo.Comments))
                    {
                        row["RecommendationComments"] = kbInfo.Comments;
                        DataRow bioDateRow = FindRow(PROP_NAME_BIOS_DATE);
                        if (bioDateRow != null)
                        {
                            bioDateRow["RecommendationComments"] = kbInfo.Comments;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the KB action; actions other than Remove and Update change nothing.
        /// </summary>
        private void SetRecommendation(string kbBIOSVersion, string kbBIOSDate, KnowledgeBase.KBInfo kbInfo)
        {
            switch (kbInfo.Action)
            {
                case KnowledgeBase.Action.Remove:
                    SetRemoveRecommendation(kbBIOSVersion, kbBIOSDate, kbInfo);
                    break;

                case KnowledgeBase.Action.Update:
                    SetUpdateRecommendation(kbBIOSVersion, kbBIOSDate, kbInfo);
                    break;
            }
        }

        /// <summary>
        /// Works on the table built by Compare and depends on its row order. The BIOS Version 2
        /// target value is captured first and then written over the BIOS Version target value, so
        /// the shown target version becomes the free-form version text whenever there is one.
        /// </summary>
        private void HandleMultiBIOSes()
        {
            // If the base system has BIOS version in the free-form as opposed to old major.minor format,
            // the BIOS date would have 2 entries in its Solutions list
            // one for major.minor and the other for BIOS family created from the free-form BIOS version.
            // In this instance (IXVEVO TR), we determine if the release to be compared is for major.minor or BIOS family
            // and remove one that does not apply so that the Solutions dropdown box is populated with
            // the applicable BIOS release.
            string targetBIOSVersion2 = null;
            foreach (DataRow row in DT.Rows)
            {
                string propName = row[COL_PROPERTY].ToString();
                if (!string.IsNullOrEmpty(propName))
                {
                    if (propName == PROP_NAME_BIOS_VERSION2)
                    {
                        targetBIOSVersion2 = row[COL_TARGET_SYSTEM].ToString();
                    }
                    else if (propName == PROP_NAME_BIOS_VERSION)
                    {
                        if (targetBIOSVersion2.IsNotNullOrEmpty())
                        {
                            row[COL_TARGET_SYSTEM] = targetBIOSVersion2;
                        }
                    }
                    else if (propName == PROP_NAME_BIOS_DATE)
                    {
                        // The Solutions cell holds either a List<SolutionSoftpaq> or DBNull. Rows
                        // without solutions keep the result type set by AddToSystemInfoTable.
                        var solutions = row["Solutions"] is DBNull ? null : (System.Collections.Generic.List<SolutionSoftpaq>)row["Solutions"];
                        if (solutions != null)
                        {
                            foreach (var solutionSoftpaq in solutions)
                            {
                                // Default rule when a solution carries no applicability data: it
                                // applies if the target family is unknown or equals the base
                                // family ignoring case. For example, "Q78" and "q78" match, while
                                // "Q78" and "R90" do not. An IsApplicable rule on the solution
                                // replaces this default with the knowledge base's verdict.
                                bool applicable = TargetBIOSFamily.IsNullOrEmpty() || TargetBIOSFamily.Equals(BaseBIOSFamily, StringComparison.CurrentCultureIgnoreCase);
                                if (solutionSoftpaq.Info.IsApplicable != null)
                                {
                                    var kbNode = new KnowledgeBase.KBNode();
                                    kbNode.IsApplicable = solutionSoftpaq.Info.IsApplicable;
                                    applicable = KnowledgeBase.Instance.IsApplicable(kbNode);
                                }
                                if (applicable)
                                {
                                    var biosDateTarget = row[COL_TARGET_SYSTEM].ToString().Trim();
                                    var biosDateBase = row[COL_BASE_SYSTEM].ToString().Trim();
                                    // The first applicable solution moves to index 0, and the date
                                    // comparison sets the result: target later than base gives
                                    // Upgrade, equal gives Same, earlier gives Downgrade. The
                                    // break right after the reordering ends the loop before the
                                    // changed list is enumerated again.
                                    solutions.Remove(solutionSoftpaq);
                                    solutions.Insert(0, solutionSoftpaq);  //making it the default Solution for subcomponent
                                    var cmpResult = TRSrv.CompareDate(biosDateTarget, biosDateBase);
                                    row["CompareResultType"] = cmpResult > 0 ? (int)CompareResultType.Upgrade
                                        : cmpResult == 0 ? (int)CompareResultType.Same
                                        : (int)CompareResultType.Downgrade;
                                    break;
                                }
                                // Each non-applicable solution sets Upgrade, so when no solution
                                // applies the row ends as Upgrade and no Downgrade is reported.
                                row["CompareResultType"] = (int)CompareResultType.Upgrade;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs the table filled by Compare. HandleMultiBIOSes runs first, so the BIOS rows
        /// already hold their final target version, solution order and result type before
        /// base.GetRecommendations and the knowledge-base pass run.
        /// </summary>
        public override void GetRecommendations()
        {
            HandleMultiBIOSes();

            KnowledgeBase.KBBIOS[] biosArray = KnowledgeBase.Items.BIOS;
            Logger.Default.WriteLine("Setting up recommendations for System Information/BIOS");

            // Add Recommendations from the baseclass
            base.GetRecommendations();

            foreach (KnowledgeBase.KBBIOS bios in biosArray)
            {
                // Entries with neither a version nor a date cannot match a BIOS row and are
                // skipped.
                if (string.IsNullOrEmpty(bios.Version) && string.IsNullOrEmpty(bios.BIOSDate)) {
                    continue;
                }

                // Process Category-level matching rules
                KnowledgeBase.KBInfo kbInfo = KnowledgeBase.Instance.ProcessKBInfos(bios.Info, KnowledgeBase.Action.Undefined);

                // A null KBInfo skips the entry. Otherwise entries are applied in array order, so
                // a later entry can overwrite the OverallResult and comments set by an earlier
                // one.
                if (kbInfo != null)
                {
                    SetRecommendation(bios.Version, bios.BIOSDate, kbInfo);
                }
            }
        }
         
        #endregion //methods

        #region Methods: Misc

        /// <summary>
        /// Finds the first instance of a DataRow with propName as COL_PROPERTY in the results table for the compare result
        /// </summary>
        /// <param name="propName"></param>
        /// <returns></returns>
        private DataRow FindRow(string propName)
        {
            // Linear scan using ordinal string equality; returns null when no row matches.
            foreach (DataRow row in DT.Rows)
            {
                if (row[COL_PROPERTY].ToString() == propName)
                    return row;
            }
            return null;
        }
        private DataRow ResultRow(string propName, out string targetValue)
        {
            targetValue = null;
            // Filter expression such as "Property = 'BIOS Date'". Callers pass only PROP_NAME
            // constants, none of which contain a single quote that would end the literal early.
            var rows = DT.Select(string.Format("{0} = '{1}'", COL_PROPERTY, propName));
            // Only the first match is used. With MergeDT a label can appear more than once, and
            // the earliest added row wins. With no match, both the row and targetValue are null.
            if (rows?.Length > 0)
            {
                targetValue = rows[0][COL_TARGET_SYSTEM].ToString();
                return rows[0];
            }
            return null;
        }

        private void AppendHtmlResult(string propName, string propValue, ref int resultRow)
        {
            // Writes one property row in the report's single-row format, with an empty middle
            // field.
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, propName, string.Empty, propValue);
        }

        private void AppendDoubleHtmlResult(string propName1, string propValue1, string propName2, string propValue2)
        {
            // Writes two property name/value pairs side by side in one HTML row. GetSummary passes
            // null for the second pair when it has only one value.
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_DOUBLE_ROW_FMT, 
                                     propName1, propValue1, propName2, propValue2);
        }

        #region Display Stuff

        /// <summary>
        /// Reads the BIOS Version row: the target and reference strings plus its compare result.
        /// When the row is missing, both strings are null and the result is NotCompared. After
        /// HandleMultiBIOSes the target string may be the free-form version text.
        /// </summary>
        public void BIOSVersions(out string targetBIOS, out string referenceBIOS, out CompareResultType cmpResult)
        {
            referenceBIOS = null;
            cmpResult = CompareResultType.NotCompared;
            DataRow row = ResultRow(PROP_NAME_BIOS_VERSION, out targetBIOS);
            if (row != null)
            {
                referenceBIOS = row[COL_BASE_SYSTEM].ToString();
                cmpResult = (CompareResultType)row[nameof(CompareResultDataItem.CompareResultType)];
            }
        }

        /// <summary>
        /// Value returned by GetSummary for the summary view. Fields whose rows are missing keep
        /// their defaults: null strings and brush, zero, and default visibility.
        /// </summary>
        public struct SummaryDisplay
        {
            #region properties
            public string SummaryTitle { get; set; }
            public string ComputerName { get; set; }
            public string ProductName { get; set; }
            public string SystemId { get; set; }
            public string SerialNumber { get; set; }
            public string BiosVersion { get; set; }
            public Brush BiosVersionColor { get; set; }
            public int CompareResultType { get; set; }
            public Visibility OutOfDateBiosIconVisibility { get; set; }
            public string BiosDate { get; set; }
            public string Ram { get; set; }
            public string OsDescription { get; set; }
            public string OsVersion { get; set; }
            public string OsBits { get; set; }
            public string OsServicePack { get; set; }
            public Visibility OsServicePackVisibility { get; set; }
            #endregion
        }

        /// <summary>
        /// Fills SummaryDisplay from DT and rebuilds ResultsHtml from scratch, so it belongs after
        /// Compare and GetRecommendations. Each field is read through ResultRow and stays at its
        /// default when the row is absent. It also changes OverallResult when the BIOS date row
        /// shows a downgrade.
        /// </summary>
        public SummaryDisplay GetSummary(WorkFlowType workFlow, TRBIOSSettings biosSettings)
        {
            var s = default(SummaryDisplay);
            // Populate the report
            ResultsHtml = new StringBuilder();
            DataRow row = ResultRow(PROP_NAME_COMPUTER_NAME, out string val);
            if (row != null)
            {
                s.ComputerName = val;
                s.SummaryTitle = string.Format(Strings.SUMMARY_ANALYSIS_FOR_FMT, s.ComputerName);
            }
            row = ResultRow(PROP_NAME_PRODUCT_NAME, out val);
            if (row != null)
            {
                s.ProductName = val;
            }
            row = ResultRow(PROP_NAME_SYSTEM_ID, out val);
            if (row != null)
            {
                s.SystemId = val;
            }
            row = ResultRow(PROP_NAME_SERIAL_NUMBER, out val);
            if (row != null)
            {
                s.SerialNumber = val;
            }
            // An empty serial number, whether missing from the table or empty in the report, falls
            // back to the value held in biosSettings.
            if (string.IsNullOrEmpty(s.SerialNumber))
            {
                s.SerialNumber = biosSettings.TargetSerialNumber;  // may be filled in BIOS Setting dialog
            }
            row = ResultRow(PROP_NAME_BIOS_DATE, out val);
            if (row != null)
            {
                // The BIOS colour and the out-of-date icon come from the BIOS Date row, not the
                // BIOS Version row. The defaults below show the BIOS as current.
                var compareResultType = (int)row["CompareResultType"];
                var recomm = (RecommendationType)row["Recommendation"];
                s.BiosVersionColor = OkColor;
                s.CompareResultType = (int)CompareResultType.Same;
                s.OutOfDateBiosIconVisibility = Visibility.Collapsed;
                // In IXVEVO TR, we will not show traffic light icons for recommendation for system info
                // since there could be multiple Softpaqs for the platforms.
                if (compareResultType == (int)CompareResultType.Downgrade && SomeSoftpaqsExist(row))
                {
                    // A downgrade counts only when at least one solution exists. A critical
                    // recommendation then moves the result from Warning to Error, the colour to
                    // ErrorColor, and the type from Downgrade to DowngradeAndIndeterminate.
                    OverallResult = OverallResult.Warning();
                    s.BiosVersionColor = FairStatusColor;
                    s.CompareResultType = (int)CompareResultType.Downgrade;
                    s.OutOfDateBiosIconVisibility = Visibility.Visible;
                    if (recomm.IsCritical())
                    {
                        OverallResult = OverallResult.Error();
                        s.BiosVersionColor = ErrorColor;
                        s.CompareResultType = (int)CompareResultType.DowngradeAndIndeterminate; // Yellow or Red (downgade and indeterminate) is handled same at UI
                    }
                }
            }
            row = ResultRow(PROP_NAME_BIOS_VERSION, out val);
            if (row != null)
            {
                s.BiosVersion = val;
            }
            // The BIOS Date row is read a second time here only to copy its target date text.
            row = ResultRow(PROP_NAME_BIOS_DATE, out val);
            if (row != null)
            {
                s.BiosDate = val;
            }
            row = ResultRow(PROP_NAME_TOTAL_MEMORY, out val);
            if (row != null)
            {
                s.Ram = val;
            }
            string releaseDisplay = string.Empty;
            row = ResultRow(PROP_NAME_DISPLAY_VERSION, out val);
            if (row != null)
            {
                releaseDisplay = val;
            }
            string releaseId = string.Empty;
            row = ResultRow(PROP_NAME_RELEASE_ID, out val);
            if (row != null)
            {
                releaseId = val;
            }
            // When DisplayVersion is empty, the release label is derived from ReleaseId through
            // the supported-platforms list. Both start as empty strings when their rows are
            // missing.
            if(releaseDisplay.IsNullOrEmpty()) {
                releaseDisplay = SupportedPlatforms.Win10GetReleaseDisplayFromReleaseId(SupportedPlatforms.Items, releaseId);
            }

            row = ResultRow(PROP_NAME_OS_DESCRIPTION, out val);
            if (row != null)
            {
                s.OsDescription = val;
                // The release label is merged into the OS description, so the shown description
                // reflects both rows.
                s.OsDescription = OSWin10.AddVersionReleaseToDescription(s.OsDescription, releaseDisplay);
            }
            row = ResultRow(PROP_NAME_OS_VERSION, out val);
            if (row != null)
            {
                s.OsVersion = val;
            }
            row = ResultRow(PROP_NAME_OS_ARCHITECTURE, out val);
            if (row != null)
            {
                s.OsBits = val;
            }
            // Five double rows in fixed order: identity fields in the left column, and BIOS date,
            // memory and OS fields in the right.
            AppendDoubleHtmlResult(Strings.COMPUTER_NAME, s.ComputerName, Strings.BIOS_DATE, s.BiosDate);
            AppendDoubleHtmlResult(Strings.PRODUCT_NAME, s.ProductName, Strings.MEMORY_RAM, s.Ram);
            AppendDoubleHtmlResult(Strings.SYSTEM_ID, s.SystemId, Strings.OS_DESCRIPTION, s.OsDescription);
            AppendDoubleHtmlResult(Strings.SERIAL_NUMBER, s.SerialNumber, Strings.OS_VERSION, s.OsVersion);
            AppendDoubleHtmlResult(Strings.BIOS_VERSION, s.BiosVersion, Strings.OS_ARCHITECTURE, s.OsBits);
            row = ResultRow(PROP_NAME_SERVICE_PACK, out val);
            if (row != null)
            {
                s.OsServicePack = val;
                // The service pack is shown and written to HTML only when it is non-empty;
                // otherwise it is collapsed and no HTML row is added.
                s.OsServicePackVisibility = Visibility.Visible;
                if (string.IsNullOrEmpty(s.OsServicePack))
                {
                    s.OsServicePackVisibility = Visibility.Collapsed;
                }
                else
                {
                    AppendDoubleHtmlResult(Strings.SERVICE_PACK, s.OsServicePack, null, null);
                }
            }
            return s;
        }

        /// <summary>
        /// True only when the Solutions cell holds a list with at least one entry; DBNull or an
        /// empty list gives false.
        /// </summary>
        private static bool SomeSoftpaqsExist(DataRow result)
        {
            var solutions = result["Solutions"].GetType() == typeof(System.DBNull) ? null : (System.Collections.Generic.List<SolutionSoftpaq>)result["Solutions"];
            if (solutions == null)
            { 
                return false;
            }
            return solutions.Count > 0;
        }
        #endregion //display

        /// <summary>
        /// Decides whether a major.minor BIOS version stored in decimal was first written in hex,
        /// by looking for hex forms of its parts in the free-form BIOS string. Without a hint
        /// argument, the hint comes from the BIOS Version 2 row of DT, target or base column by
        /// isTarget, so DT must already be filled.
        /// </summary>
        private bool DisplayBIOSVersionInHex(string biosVerInDec, bool isTarget, string hintFreeFormBIOSVersion = null)
        {
            bool displayHex = false;

            // With the new BIOS version as xx.yy.zz where xx, yy, and zz can be hexidecial numbers,
            // we need to decide if the major or minor version is parsed as hex number or decimal
            // before submitting the version string for version comparision.
            // The only way we can know about the major-minor BIOS version year originial format is
            // from the free-form BIOS version string, which is submitted by a report generation tool 
            // as a new element in the system info class. So the first step will be reading the BIOS
            // version2 from the compare result table.
            if (hintFreeFormBIOSVersion == null)
            {
                foreach (DataRow row in DT.Rows)
                {
                    if (row[COL_PROPERTY].ToString() == PROP_NAME_BIOS_VERSION2)
                    {
                        hintFreeFormBIOSVersion = isTarget ? row[COL_TARGET_SYSTEM].ToString()
                                                           : row[COL_BASE_SYSTEM].ToString();
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(hintFreeFormBIOSVersion))
            {
                // Only versions with exactly two dot-separated parts are considered; anything else
                // returns false at once.
                string[] verArray = biosVerInDec.Split('.');
                if (verArray.Length != 2)
                {
                    return false;
                }
                int major = -1;
                int minor = -1;
                try
                {
                    // Non-numeric parts make Convert throw, and the catch sets both parts to -1 so
                    // the hex test is skipped.
                    major = Convert.ToInt32(verArray[0]);
                    minor = Convert.ToInt32(verArray[1]);
                }
                catch
                {
                    major = minor = -1;
                }
                // Parts of 9 or less read the same in hex and decimal, so at least one part must
                // exceed 9. Example: "10.5" gives samples "0A.05", "A.05" and "A.5", and a hint
                // "Q78 Ver. A.05.00" contains "A.05", so hex is chosen. Contains is case-sensitive
                // and the samples are upper case, so lower-case hex in the hint never matches.
                if (major >= 0 && minor >= 0 && (major > 9 || minor > 9))
                {
                    string[] fmtHintSamples = new string[] {
                        major.ToString("X2") + "." + minor.ToString("X2"),   // xx.yy
                        major.ToString("X") + "." + minor.ToString("X2"),    // x.yy
                        major.ToString("X") + "." + minor.ToString("X")      // x.y
                    };
                    foreach (string hint in fmtHintSamples)
                    {
                        if (hintFreeFormBIOSVersion.Contains(hint))
                        {
                            displayHex = true;
                            break;
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(biosVerInDec) && biosVerInDec.StartsWith("15."))  // no hints & TR v1 or v2 set (assume the hex format)
            {
                // An empty hint, passed in or read from DT, lands here: any version starting with
                // "15." is then treated as hex.
                displayHex = true;
            }

            return displayHex;
        }

        /// <summary>
        /// If "Ver." is not present, attempt to extract it.  
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        private string VersionFromFreeFormBIOSString(string ver)
        {
            if (!string.IsNullOrEmpty(ver))
            {
                // Ver. could be Ver or ver or ver. depending upon the free-form BIOS versions.
                // So let's find the first index for "Ver" w/ or w/out dot in the version.
                // If not found, we still handle the version so that the log is nice even if
                // we cannot do version comparision.
                int indexVersionStart = ver.IndexOf(VER, 0, StringComparison.CurrentCultureIgnoreCase);
                // Returns the text after the first "Ver." in any case, trimmed; "Q78 Ver.
                // 01.02.03" gives "01.02.03". The marker must come after at least one character
                // and be followed by more text. A string that starts or ends with the marker, or
                // lacks it, is returned unchanged, as are null and empty input.
                if (indexVersionStart > 0)
                {
                    if (ver.Length > indexVersionStart + VER.Length)
                    {
                        ver = ver.Substring(indexVersionStart + VER.Length).Trim();
                    }
                }
            }
            return ver;
        }

        /// <summary>
        /// Appends one result row for a property, reading each side's value from the first row of
        /// its view. A value is null only when the view is null or lacks the column. DBNull cells
        /// read as empty strings, so a present but empty column still counts as present.
        /// </summary>
        private void AddToSystemInfoTable(string propName, string colName, DataView dvTarget, DataView dvBase, bool compare = true)
        {
            DataRow rowResult = NewRow(DT);
            rowResult[nameof(CompareResultDataItem.CompareResultType)] = (int)CompareResultType.NotCompared;

            string valueBase = null;
            string valueTarget = null;
            if (dvTarget != null && dvTarget.Table.Columns.Contains(colName))
            {
                valueTarget = dvTarget[0][colName].ToString();
            }
            if (dvBase != null && dvBase.Table.Columns.Contains(colName))
            {
                valueBase = dvBase[0][colName].ToString();
            }

            if (propName == PROP_NAME_BIOS_VERSION)
            {
                // Both BIOS versions go through MajorMinorVersionToDecimal before comparison, so
                // the two sides use the same notation.
                valueBase = TRBIOSSettings.MajorMinorVersionToDecimal(valueBase);
                valueTarget = TRBIOSSettings.MajorMinorVersionToDecimal(valueTarget);
            }
            else if (propName == PROP_NAME_RELEASE_ID)
            {
                // For some reason the Win10 version of HPIA sends ReleaseId as a child node of Reg_LM_CurrentVersion.
                // The following is a patch to look for alternate location for ReleaseId node.
                if (string.IsNullOrEmpty(valueTarget) && dvTarget != null && dvTarget.Table.Columns.Contains("ReleaseId"))
                {
                    valueTarget = dvTarget[0]["ReleaseId"].ToString();
                }
                if (string.IsNullOrEmpty(valueBase) && dvBase != null && dvBase.Table.Columns.Contains("ReleaseId"))
                {
                    valueBase = dvBase[0]["ReleaseId"].ToString();
                }
            }
            else if (propName == PROP_NAME_BIOS_VERSION2)  // note: TR API v1 or v2 those donts send v2, thus no values
            {
                // Besides its own row, this branch sets the three BIOS properties, and the row
                // stores only the version part. Example: target "Q78 ver. 01.02.03" gives raw "Q78
                // Ver. 01.02.03", family "Q78" and row value "01.02.03".
                BIOSVersion2Raw = AdjustedBiosVersion2(valueTarget);
                BaseBIOSFamily = GetBiosFamily(AdjustedBiosVersion2(valueBase));
                TargetBIOSFamily = GetBiosFamily(BIOSVersion2Raw);
                valueTarget = VersionFromFreeFormBIOSString(BIOSVersion2Raw);
                valueBase = VersionFromFreeFormBIOSString(AdjustedBiosVersion2(valueBase));
            }
            else if (propName == PROP_NAME_BIOS_FAMILY)  // note: TR API v1 or v2 those donts send free-form v2, thus no values
            {
                // Copies the families set by the BIOS Version 2 row, so that row must have been
                // added earlier in the same Compare.
                valueBase = BaseBIOSFamily;
                valueTarget = TargetBIOSFamily;
            }

            rowResult[COL_PROPERTY] = propName;
            // Null values are stored as empty strings, so the table itself cannot show a missing
            // side; only CompareResultType records that.
            rowResult[COL_BASE_SYSTEM] = valueBase == null ? string.Empty : valueBase;
            rowResult[COL_TARGET_SYSTEM] = valueTarget == null ? string.Empty : valueTarget;

            // Base only gives NotInIncomingData and target only gives NotInBaseLine. When both are
            // present, an exact ordinal match gives Same and any difference gives Upgrade, which
            // here carries no direction. Neither present leaves NotCompared. HandleMultiBIOSes may
            // later replace the BIOS Date result with a dated direction.
            if (valueBase != null && valueTarget == null)
            {
                rowResult[nameof(CompareResultDataItem.CompareResultType)] = (int)CompareResultType.NotInIncomingData;
            }
            else if (valueBase == null && valueTarget != null)
            {
                rowResult[nameof(CompareResultDataItem.CompareResultType)] = (int)CompareResultType.NotInBaseLine;
            }
            else if (compare && valueBase != null && valueTarget != null)
            {
                rowResult[nameof(CompareResultDataItem.CompareResultType)] = (valueBase == valueTarget) ? (int)CompareResultType.Same
                                                                                                         : (int)CompareResultType.Upgrade;

                if (propName == PROP_NAME_BIOS_DATE)
                {
                    // The BIOS Date row takes its solution list from the base row and its
                    // recommendation from the date order. A target on or after the base gives
                    // None. An older target gives Red when SetSolutions reports the base BIOS as
                    // recommended, otherwise Yellow.
                    Solutions.SetSolutions(rowResult, dvBase[0], out bool originalIsRecommendedInBaseBIOS);
                    int cmp = TRSrv.CompareDate(valueTarget, valueBase);
                    rowResult[nameof(CompareResultDataItem.Recommendation)] = cmp >= 0 ? RecommendationType.None :
                        originalIsRecommendedInBaseBIOS ? RecommendationType.Red : RecommendationType.Yellow;
                }
            }
            DT.Rows.Add(rowResult);
        }

        /// <summary>
        /// Returns the first space-separated word when the second word starts with "Ver.", so "Q78
        /// Ver. 01.02" gives "Q78". Null, a single word, or a second word without the marker gives
        /// an empty string. Input should be normalized by AdjustedBiosVersion2 first, since "Q78
        /// ver. 01.02" yields no family.
        /// </summary>
        private string GetBiosFamily(string valueTarget)
        {
            if (valueTarget == null)
            {
                return string.Empty; // LogginBIOS vs Family Hint
            }
            var words = valueTarget.Split(' ');
            if (words != null && words.Length >= 2 && words[1].StartsWith(VER))
            {
                return words[0].Trim();
            }
            return string.Empty; // LogginBIOS vs Family Hint
        }

        /// <summary>
        /// Makes the version marker in a free-form BIOS string read "Ver.". Null, and strings
        /// already containing "Ver.", pass through. Otherwise the first rule that applies is used:
        /// every "ver." becomes "Ver."; else the first "ver" in any case is found and every copy of
        /// that exact spelling is replaced ("Q78 VER 01" gives "Q78 Ver. 01"); else the same with a
        /// single "v" ("Q78 v01.02" gives "Q78 Ver.01.02").
        /// </summary>
        public static string AdjustedBiosVersion2(string value)
        {
            if (value != null && !value.Contains(VER))
            {
                if (value.Contains("ver."))
                {
                    return value.Replace("ver.", VER);
                }
                else
                {
                    int index = value.IndexOf("ver", StringComparison.OrdinalIgnoreCase);
                    if (index >= 0)
                    {
                        return value.Replace(value.Substring(index, 3), VER);
                    }
                    else
                    {
                        index = value.IndexOf("v", StringComparison.OrdinalIgnoreCase);
                        if (index >= 0)
                        {
                            return value.Replace(value.Substring(index, 1), VER);
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Declares the three string columns named by the COL_ constants and hands them to the
        /// overload that builds DT.
        /// </summary>
        private DataTable CreateResultsTable()
        {
            DataColumn[] colCollection = {
                                             new DataColumn(COL_PROPERTY, typeof(string)),
                                             new DataColumn(COL_TARGET_SYSTEM, typeof(string)),
                                             new DataColumn(COL_BASE_SYSTEM, typeof(string))
                                         };

            return CreateResultsTable(colCollection);
        }

        /// <summary>
        /// Queries WMI root\wmi MS_SystemInformation on the local machine. Returns
        /// SystemProductName of the first instance, or an empty string when the query returns none.
        /// </summary>
        public static string ProductName
        {
            get
            {
                string productName = string.Empty;
                using (ManagementObjectSearcher search = new ManagementObjectSearcher(@"root\wmi", "SELECT * FROM MS_SystemInformation"))
                {
                    foreach (ManagementObject mo in search.Get())
                    {
                        productName = mo.GetPropertyValue("SystemProductName").ToString();
                        break;
                    }
                }
                return productName;
            }
        }

        /// <summary>
        /// Builds a default capture file name for the local machine from WMI and the registry. It
        /// is the base board product in upper case, then "_" plus the OS bit count and "_" plus the
        /// version without its build part. A "." plus release alias and a "." plus OS branch follow
        /// when they exist. Example: board "abc1", OSArchitecture "64-bit" and Version "10.0.19045"
        /// give "ABC1_64_10.0" before any suffix.
        /// </summary>
        public static string CaptureDefaultFilename
        {
            get
            {
                var sb = new StringBuilder();

                // Use the base board caption for the computer model.
                using (ManagementObjectSearcher search = new ManagementObjectSearcher(@"root\wmi", "SELECT * FROM MS_SystemInformation"))
                {
                    foreach (ManagementObject mo in search.Get())
                    {
                        sb.Append(mo.GetPropertyValue("BaseBoardProduct").ToString().ToUpper());
                        break;
                    }
                }

                string caption = null;

                using (ManagementObjectSearcher search = new ManagementObjectSearcher("root\\cimv2", "SELECT * FROM CIM_OperatingSystem"))
                {
                    foreach (ManagementObject mo in search.Get())
                    {
                        caption = mo.GetPropertyValue("Caption").ToString();
                        // AdjustVersionIfWin11 may turn a leading "10.0" into "11.0" before the
                        // build part is dropped.
                        string version = AdjustVersionIfWin11(mo.GetPropertyValue("Version").ToString());
                        string bits = mo.GetPropertyValue("OSArchitecture").ToString();
                        // Only the part before '-' is kept, with spaces removed; an architecture
                        // string without '-' adds nothing.
                        int index = bits.IndexOf('-');
                        if (index > 0)
                        {
                            bits = bits.Substring(0, index);
                            bits = bits.ReplaceByEmpty(" ");
                            sb.Append('_');
                            sb.Append(bits);
                        }
                        // The last dot-separated part, the build, is dropped; a version with no
                        // dot after its first character adds nothing.
                        index = version.LastIndexOf('.');
                        if (index <= 0)
                        {
                            break;
                        }
                        version = version.Substring(0, index);
                        sb.Append('_');
                        sb.Append(version);
                        break;
                    }
                }

                // If the Windows release is available on the system, include its alias in the filename.
                try
                {
                    // Any exception while reading the release values is swallowed, including a
                    // null from GetValue when the key is absent, so the name is still produced
                    // without the alias.
                    string releaseId = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", string.Empty).ToString();
                    releaseId = releaseId.Trim();
                    string displayVersion = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion", string.Empty).ToString();
                    displayVersion = displayVersion.Trim();
                    string windowsVersionFileName = SupportedPlatforms.Win10GetVersionFilename(SupportedPlatforms.Items, releaseId, displayVersion);
                    if (windowsVersionFileName.IsNotNullOrEmpty())
                    {
                        sb.AppendFormat(".{0}", windowsVersionFileName);
                    }
                }
                catch
                {                            
                }
                // The branch comes from the WMI caption; the caption stays null when the OS query
                // returns no instance.
                string branch = OSWindows.BranchFromDescription(caption);
                if (!string.IsNullOrEmpty(branch))
                {
                    sb.AppendFormat(".{0}", branch);
                }
                // Characters invalid in file names are stripped only at the end, after every part
                // has been appended.
                return sb.ToString().ReplaceByEmpty(Utilities.InvalidFileNameCharacters);
            }
        }

        /// <summary>
        /// Rewrites a three-part version whose build passes the Windows 11 check to
        /// "11.0.&lt;build&gt;". For example, "10.0.22000" becomes "11.0.22000" when "22000"
        /// passes. Any other version is returned unchanged.
        /// </summary>
        private static string AdjustVersionIfWin11(string suspectVersion)
        {
            var words = suspectVersion.Split('.');
            if (words.Length == 3 && PlatformList.OsWin11.IsWindows11(words[2]))
            {
                return "11.0." + words[2];
            }

            return suspectVersion;
        }
        #endregion //static
    }
}
