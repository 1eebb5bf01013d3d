/*
 * Compares the target's BIOS settings with the reference's and fills the inherited results table
 * DT with one row per setting. Compare loads both configurations and indexes the reference
 * settings by a Path\Name key. It then adds a row for each target setting with its reference
 * match, if any, and a row for each reference setting the target lacks. Mismatched and missing
 * rows pass OverallResult through Warning(), and the target's serial number is kept along the way.
 * GetSummary counts the rows by result and rebuilds ResultsHtml, so it must follow Compare.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Media;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Compares the BIOS settings (/ImagePal/BIOSSettings) of the target with the reference's: a
    /// setting is matched by its path and name; its value is the same, mismatched, only set on the
    /// target (added) or only on the reference (missing).
    /// </summary>
    public class TRBIOSSettings : TRBase
    {
        #region Constants

        /// <summary>
        /// Where the settings sit in each configuration's XML; it is passed to LoadConfigs.
        /// </summary>
        private const string XPATH = "/ImagePal/BIOSSettings";
        private const string TABLE_BIOS_SETTING = "BIOSSetting";
        /// <summary>
        /// Sorts rows by Path, then Name, so the results list the settings grouped by path.
        /// </summary>
        private const string DEFAULT_DATA_SORT = "Path ASC, Name ASC";

        public const string COL_NAME = "Name";
        public const string COL_PATH = "Path";
        public const string COL_VALUE = "Value";
        public const string COL_CLASS = "Class";
        public const string COL_VALUE_TARGET = "ValueTarget";
        public const string COL_VALUE_BASE = "ValueBase";

        /// <summary>
        /// Names of settings, matched after trimming and ignoring case.
        /// </summary>
        private const string SETTING_SETUP_PASSWORD = "Setup Password";
        private const string SETTING_SERIAL_NUMBER = "Serial Number";
        private const string SETTING_BIOS_VERSION = "System BIOS Version";

        public const string EnhancedBiosAuthenticationMode = "Enhanced BIOS Authentication Mode";
        public const string SecurePlatformManagement = "Secure Platform Management";
        public const string SecurePlatformManagementCurrentState = "Secure Platform Management Current State";
        public const string ValueEnable = "Enable";
        public const string ValueDisable = "Disable";
        public const string ValueProvisioned = "Provisioned";
        public const string ValueNotProvisioned = "Not Provisioned";

        #endregion Constants

        /// <summary>
        /// Which optional columns a configuration's BIOS settings have.
        /// </summary>
        public struct AdditionalColumns
        {
            /// <summary>
            /// The settings name their WMI class (the password settings are told apart by it).
            /// </summary>
            public bool HasClass { get; set; }
        }

        /// <summary>
        /// The counts are rows of the last comparison; the Brush colours are for the screen and are
        /// not written by ResultsJSON.SummaryValues.
        /// </summary>
        public struct SummaryDisplay
        {
            public int MismatchedCount { get; set; }
            public Brush MismatchedColor { get; set; }
            public int AddedCount { get; set; }
            public int MissingCount { get; set; }
            public Brush MissingColor { get; set; }
        }

        public TRBIOSSettings() : base(null)
        {
        }

        /// <summary>
        /// The serial number the target's BIOS settings hold.
        /// </summary>
        public string TargetSerialNumber { get; private set; }

        #region Static helpers

        /// <summary>
        /// A sorted view of the BIOS settings read into a DataSet, or null when there are none.
        /// </summary>
        public static DataView GetDataView(DataSet ds, out AdditionalColumns additionalColumns, string sort)
        {
            // Reset so that HasClass is false when there is no view.
            additionalColumns = new AdditionalColumns();
            // The base overload is given the table name, the sort, and the Name, Value and Path
            // columns.
            DataView dv = GetDataView(ds, TABLE_BIOS_SETTING, sort, COL_NAME, COL_VALUE, COL_PATH);
            additionalColumns.HasClass = dv != null && dv.Table.Columns.Contains(COL_CLASS);
            return dv;
        }

        /// <summary>
        /// Whether a row (of BIOS settings) is the BIOS version setting.
        /// </summary>
        public static bool IsBIOSVersion(DataRow row)
        {
            // A table without a Name column gives false instead of throwing on the lookup.
            return row.Table.Columns.Contains(COL_NAME) &&
                   string.Equals(row[COL_NAME].ToString().Trim(), SETTING_BIOS_VERSION, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether a password setting is the BIOS setup (administrator) password.
        /// </summary>
        public static bool IsSetupPassword(string name)
        {
            // A null name gives false, since name?.Trim() is then null.
            return string.Equals(name?.Trim(), SETTING_SETUP_PASSWORD, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A major.minor BIOS version written in hex as decimal numbers, so versions compare as
        /// numbers: "0F.0A" gives "15.10". Any other version (or null) is given back as it is.
        /// </summary>
        public static string MajorMinorVersionToDecimal(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return version;
            }

            // Trimmed only for parsing: a version that is not converted is returned untouched,
            // surrounding spaces included.
            string[] parts = version.Trim().Split('.');
            // Exactly two hex parts are needed: "1.2.3" has three parts and "F.G" does not parse,
            // so both come back as given.
            if (parts.Length == 2 &&
                int.TryParse(parts[0], System.Globalization.NumberStyles.HexNumber, null, out int major) &&
                int.TryParse(parts[1], System.Globalization.NumberStyles.HexNumber, null, out int minor))
            {
                // Leading zeros are dropped: "01.10" gives "1.16".
                return major + "." + minor;
            }
            return version;
        }

        #endregion Static helpers

        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null)
        {
            Logger.Default.WriteLine("Analyzing BIOS settings");
            // On failure, LoadConfigs has set error and errorInTarget, which are returned with
            // false.
            if (!LoadConfigs(xmlTarget, xmlReference, out DataSet[] dsTarget, out DataSet[] dsBase, out error, out errorInTarget, XPATH))
            {
                return false;
            }

            // Only the first DataSet of each configuration is compared; a view is null when that
            // configuration has no settings.
            DataView dvTarget = GetDataView(dsTarget[0], out _, DEFAULT_DATA_SORT);
            DataView dvBase = GetDataView(dsBase[0], out _, DEFAULT_DATA_SORT);
            NotifyGetDataView(callbacks, dvTarget, dvBase);

            // Starts a fresh table with a Good rating unless MergeDT asks to add these rows to an
            // existing DT, in which case its rows and rating are kept.
            if (DT == null || !MergeDT)
            {
                OverallResult = CompareResultOverallType.Good;
                DT = CreateResultsTable();
            }

            TargetSerialNumber = null;
            // Case-insensitive, like the target keys, so Path\Name pairs that differ only in case
            // match; a repeated reference key keeps its last row.
            var baseSettings = new Dictionary<string, DataRowView>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; dvBase != null && i < dvBase.Count; i++)
            {
                baseSettings[Key(dvBase[i])] = dvBase[i];
            }

            var targetKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; dvTarget != null && i < dvTarget.Count; i++)
            {
                DataRowView target = dvTarget[i];
                string key = Key(target);
                targetKeys.Add(key);
                // When several rows are named Serial Number, the last one's value is kept.
                if (string.Equals(target[COL_NAME].ToString().Trim(), SETTING_SERIAL_NUMBER, StringComparison.OrdinalIgnoreCase))
                {
                    TargetSerialNumber = target[COL_VALUE].ToString();
                }

                // A target setting with no reference row gets a null reference and so becomes an
                // added row.
                baseSettings.TryGetValue(key, out DataRowView reference);
                AddRow(target, reference);
            }

            // Second pass: reference settings whose key never appeared on the target become
            // missing rows.
            for (int i = 0; dvBase != null && i < dvBase.Count; i++)
            {
                if (!targetKeys.Contains(Key(dvBase[i])))
                {
                    AddRow(null, dvBase[i]);
                }
            }

            return true;
        }

        private static string Key(DataRowView setting)
        {
            // Path and Name are trimmed and joined by a backslash, so Path " Security" and Name
            // "Setup Password" give "Security\Setup Password".
            return setting[COL_PATH].ToString().Trim() + "\\" + setting[COL_NAME].ToString().Trim();
        }

        private void AddRow(DataRowView target, DataRowView reference)
        {
            // Name and Path come from the target row when there is one, otherwise from the
            // reference.
            DataRowView setting = target ?? reference;
            DataRow row = NewRow(DT);
            row[COL_NAME] = setting[COL_NAME];
            row[COL_PATH] = setting[COL_PATH];
            string valueTarget = target?[COL_VALUE].ToString();
            string valueBase = reference?[COL_VALUE].ToString();
            // An absent side is stored as an empty string, while JoinTargetAndReference is still
            // given the null.
            row[COL_VALUE_TARGET] = valueTarget ?? string.Empty;
            row[COL_VALUE_BASE] = valueBase ?? string.Empty;
            row[COL_VALUE] = CompareResult.JoinTargetAndReference(valueTarget, valueBase);

            CompareResultType result;
            if (reference == null)
            {
                // Added settings leave OverallResult as it is.
                result = CompareResultType.OnlyInTarget;
            }
            else if (target == null)
            {
                result = CompareResultType.OnlyInBase;
                OverallResult = OverallResult.Warning();
            }
            else if (string.Equals(valueTarget.Trim(), valueBase.Trim(), StringComparison.Ordinal))
            {
                result = CompareResultType.BothSame;
            }
            else
            {
                result = CompareResultType.BothDiff;
                OverallResult = OverallResult.Warning();
            }
            // Stored as the enum's int value in the inherited compare result column.
            row[CompareResultTypeKey] = (int)result;
            DT.Rows.Add(row);
        }

        private DataTable CreateResultsTable()
        {
            DataColumn[] columns =
            {
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_PATH, typeof(string)),
                new DataColumn(COL_VALUE, typeof(string)),
                new DataColumn(COL_VALUE_TARGET, typeof(string)),
                new DataColumn(COL_VALUE_BASE, typeof(string))
            };
            return CreateResultsTable(columns, expectValueColumn: true, expectCompareResultColumn: false);
        }

        public override void GetRecommendations()
        {
            Logger.Default.WriteLine("Setting up recommendations for BIOS settings");
            base.GetRecommendations();
        }

        /// <summary>
        /// The numbers of mismatched, added and missing settings of the last comparison.
        /// </summary>
        public SummaryDisplay GetSummary(WorkFlowType workFlow)
        {
            // Each count is the number of rows that Rows returns for that result type in DT.
            var summary = new SummaryDisplay
            {
                MismatchedCount = Rows(CompareResultType.BothDiff).Length,
                AddedCount = Rows(CompareResultType.OnlyInTarget).Length,
                MissingCount = Rows(CompareResultType.OnlyInBase).Length
            };
            // Any mismatched or missing setting shows FairStatusColor; added settings are always
            // shown in OkColor below.
            summary.MismatchedColor = summary.MismatchedCount > 0 ? FairStatusColor : OkColor;
            summary.MissingColor = summary.MissingCount > 0 ? FairStatusColor : OkColor;

            // Replaced on every call, so it holds only the three rows of the latest summary.
            ResultsHtml = new StringBuilder();
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.MISMATCHED, ReportHTML.ItemColor(summary.MismatchedColor), summary.MismatchedCount);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.ADDED, ReportHTML.ItemColor(OkColor), summary.AddedCount);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.MISSING, ReportHTML.ItemColor(summary.MissingColor), summary.MissingCount);
            return summary;
        }
    }
}
