using IXVEVO.Common;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Class to process the data in devices.xml
    /// </summary>
    public class TRDevices : TRBase
    {
        //contained in element devices.xml tag
        private const string XPATH = "/ImagePal/Devices";  // to the Device table
        private const string DEFAULT_DATA_SORT = "ClassGuid ASC, DeviceId ASC";

        #region Private Members
        // devices.xml columns
        private const string CLASS_EXTENSION = "Extension";
        private const string CLASS_GUID_NO_DRIVER = "0000-00-00-0000-000000000000";
        private const string UNKNOWN_DEVICE = "Unknown device";
        // DEVICE table
        private const string COL_DEVICE = "Device";
        public  const string COL_CLASS_GUID = "ClassGuid";
        public const string COL_DEVICEID = "DeviceId";
        public const string COL_FRIENDLY_NAME = "FriendlyName";
        public const string COL_CLASS_NAME = "ClassName";
        public const string COL_CLASS_DESC = "ClassDesc";
        public const string COL_HARDWAREID = "HardwareId";
        public const string COL_COMPHARDWAREID = "CompHardwareId";
        public const string COL_OFFLINE = "Offline";
        public const string COL_MANUFACTURER = "Manufacturer";
        public const string COL_DRIVER_PROVIDER = "DriverProvider";
        public const string COL_DRIVER_DATE = "DriverDate";
        public const string COL_DRIVER_VERSION = "DriverVersion";

        public const string COL_OFFLINE_TARGET = "OfflineTarget";
        public const string COL_MANUFACTURER_TARGET = "ManufacturerTarget";
        public const string COL_DRIVER_PROVIDER_TARGET = "DriverProviderTarget";
        public const string COL_DRIVER_DATE_TARGET = "DriverDateTarget";
        public const string COL_DRIVER_VERSION_TARGET = "DriverVersionTarget";

        public const string COL_OFFLINE_BASE = "OfflineBase";
        public const string COL_MANUFACTURER_BASE = "ManufacturerBase";
        public const string COL_DRIVER_PROVIDER_BASE = "DriverProviderBase";
        public const string COL_DRIVER_DATE_BASE = "DriverDateBase";
        public const string COL_DRIVER_VERSION_BASE = "DriverVersionBase";

        public const string COL_SAME_MANUFACTURER = "SameManufacturer";
        public const string COL_SAME_DRIVER_PROVIDER = "SameDriverProvider";
        public const string COL_SAME_DRIVER_DATE = "SameDriverDate";
        public const string COL_SAME_DRIVER_VERSION = "SameDriverVersion";

        public const string COL_IFEXISTDEVICEIDS = "IfExistDeviceIds";

        // column for bus enumerator
        public const string COL_FLAGS = "Flags";
        public const int FlagsUsesSystemDrivers = 1; // Bit #0
        private List<(System.Data.DataRow row, DeviceIdentifier parsedDeviceId)> _extensionDriverCache;
        private Dictionary<DataRow, DataRowView> _rowToViewMap;
        #endregion Private Members

        private const int SAME = 1;
        private const int DIFF = 0;


        private KnowledgeBase.KBDriver[] _devicesToIgnoreFromKb = null;
        private KnowledgeBase.KBDriver[] _devicesInfRequiredFromKb = null;
        private HashSet<string> _recommendedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private List<(DataRow row, DeviceIdentifier parsedDeviceId)> extensionDriverCache;
        private Dictionary<DataRow, DataRowView> rowToViewMap;
        private static readonly string[] DeviceIdsToIgnore = { "ROOT\\LEGACY_" };
        private static readonly string[][] SameBusEnumerators = {
            new []{ "HDAUDIO\\", "INTELAUDIO\\" },
        };
        private HashSet<string> recommendedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private List<SolutionSoftpaq> extensionSoftpaqs = new List<SolutionSoftpaq>();
        private Dictionary<string, IXVEVO.Manageability.Data.ComplexDataClasses.DeviceIdentifier> softpaqToDeviceMap;
        private HashSet<DeviceIdentifier> recommendedBaseDeviceIds;
        private Dictionary<string, List<DetailFileInfo>> softpaqToDetailMap;
        private HashSet<string> extensionSoftpaqIds;
        private IWorkflowCtrl _workflowCtrl;

        public bool CmpIgnoreBusEnumerator { get; set; } = false;
        public FirmwareDevice[] UsbDevices { get; private set; }
        public FirmwareDevice[] UefiDevices { get; private set; }

        public void SetWorkflowCtrl(IWorkflowCtrl workflowCtrl)
        {
            _workflowCtrl = workflowCtrl;
        }

        public struct SummaryDisplay
        {
            public string MissingLabel { get; set; }
            public string MissingRecommendationsCount { get; set; }
            public string MissingSoftPaqsCount { get; set; }
            public Brush MissingFontColor { get; set; }
            public Visibility MissingIconVisibility { get; set; }

            public string OutOfDateLabel { get; set; }
            public string OutOfDateRecommendationsCount { get; set; }
            public string OutOfDateSoftPaqsCount { get; set; }
            public Brush OutOfDateFontColor { get; set; }
            public Visibility OutOfDateIconVisibility { get; set; }
            public Visibility OutOfDateCriticalIconVisibility { get; set; }
        }

        public struct Statistic
        {
            public int OutOfDateRecommendation;
            public int OutOfDateCriticalRecommendation;
            public int YellowBangRecommendation;

            public int OutOfDateSoftPaq;
            public int OutOfDateCriticalSoftPaq;
            public int YellowBangSoftPaq;
        }

        private class TRDeviceRowComparer : IEqualityComparer<DataRow>
        {
            public bool Equals(DataRow row1, DataRow row2)
            {
                // Check whether the objects are the same object.
                if (ReferenceEquals(row1, row2)) { return true; }

                // Check whether any of the objects are null
                if (row1 == null || row2 == null) { return false; }

                return row1.Field<string>(TRDevices.COL_FRIENDLY_NAME) == row2.Field<string>(TRDevices.COL_FRIENDLY_NAME);
            }
            public int GetHashCode(DataRow row)
            {
                if (row == null || string.IsNullOrEmpty(row.Field<string>(TRDevices.COL_FRIENDLY_NAME))) return 0;
                else return row.Field<string>(TRDevices.COL_FRIENDLY_NAME).GetHashCode();
            }
        }

        public TRDevices() : base(null)
        {
        }

        public struct FirmwareDevice
        {
            public string ClassGuid;
            public string FriendlyName;
            public string HardwareId;
            public string VendorId;
            public string ProductId;
            public string RevisionId;
        }

        // This function assumes the formatting of either:  	PCI\VEN_8086&DEV_282A&SUBSYS_226A8086&REV_1A
        // Less restricitvely, a find is made for the &REV_rev_instance; deviceId
        //
        // Important!!
        // This function should always try to find a match by using the original data of both devices
        // before any minor adjustment.  E.g. if target deviceid has &rev and base doesn't.  Try to
        // find an exact matching target first before proceeding to minor adjustment.  Because sometimes
        // both devices from target and base have the same &rev_, but just in a different position in the
        // sorted devices.xml.  Silicon repair has only the generic device id
        // and had higher devcice id value than the same generic device id in base.  Since target has exact value
        // match, the generic value should not be mapped for a compare, otherwise target will have a lot of "changed"
        // due to the wrong comparison mapping.
        //
        private bool FindDevice(DataView dvSearchIn, DataView dvSearchSrc, string classGuid, string deviceId, List<int> exclusionList,
           out int foundAt, bool ignoreRevInstance = false, bool ignoreSubsysAndRevision = false,
           bool ignoreSubsysOnly = false, bool ignoreEnumerator = false, string hardwareId = null, bool matchExtensionDrivers = false, bool useBaseAsIs = true)
        {
            // Matching runs a coarse LIKE pre-filter on a shortened id, then confirms each
            // candidate with CompareDeviceId. The LIKE pattern only narrows the rows. It must
            // never be stricter than the final comparison, or valid matches are lost before they
            // are checked.
            foundAt = -1;
            if (dvSearchIn == null) return false;
            // The id is shortened with ignoreEnumerator set to true, so the LIKE pattern carries
            // no bus prefix. For example, "PCI\VEN_8086&DEV_282A" becomes the pattern
            // '%VEN_8086&DEV_282A%'. That pattern also catches base rows stored without the "PCI\"
            // prefix, which the second CompareDeviceId call below accepts.
            var devId = TRSrv.EscSqlLikeValue(GetBaseDeviceId(deviceId, ignoreRevInstance, ignoreSubsysAndRevision, ignoreSubsysOnly, true));

            StringBuilder filterBuilder = new StringBuilder($"{COL_DEVICEID} LIKE '%{devId}%'");
            if (!matchExtensionDrivers)
            {
                // The parentheses keep the LIKE clause and the class filter as separate operands
                // of the AND.
                filterBuilder.Insert(0, '(');
                filterBuilder.Append($") AND ({COL_CLASS_NAME} <> 'Extension')");
            }
            // Select runs against the underlying table, not the sorted view. The rows come back in
            // table order, so the first acceptable row wins, not the first row in sort order.
            var rows = dvSearchIn.Table.Select(filterBuilder.ToString());

            if (rows.Length < 1) return false;
            bool hasIfExistDeviceId = dvSearchIn.Table.Columns.Contains(COL_IFEXISTDEVICEIDS);

            foreach (var row in rows)
            {
                // A null classGuid means the class GUID is not checked, which lets the caller
                // match across device classes.
                if (classGuid == null || TRDevices.CompareClassGuid(row[COL_CLASS_GUID].ToString(), classGuid) == 0)
                {
                    if (hardwareId != null)
                    {
                        var hwid = row[COL_HARDWAREID].ToString();
                        if (string.Compare(hardwareId, hwid, StringComparison.OrdinalIgnoreCase) != 0) continue;
                    }
                    var _devId = row[COL_DEVICEID].ToString();
                    // The second comparison prefixes the base id with "PCI\". This covers base
                    // entries that were recorded without their bus enumerator.
                    if (CompareDeviceId(deviceId, _devId, useBaseAsIs, ignoreRevInstance, ignoreSubsysAndRevision,
                        ignoreSubsysOnly, ignoreEnumerator) == 0 ||
                        CompareDeviceId(deviceId, "PCI\\" + _devId, useBaseAsIs, ignoreRevInstance, ignoreSubsysAndRevision,
                        ignoreSubsysOnly, ignoreEnumerator) == 0)
                    {
                        // IfExistDeviceIds makes a base row conditional. The row only matches when
                        // at least one of its comma-separated ids is present in the source view,
                        // compared as a prefix. When there is no source view, as in the offline
                        // duplicate check, this test is skipped.
                        if (hasIfExistDeviceId && dvSearchSrc != null)
                        {
                            // Bluetooth Device Class shows as recommended 
                            // Currently the Target does not have a bluetooth adapter, therefore the bluetooth driver
                            // should NOT be recommended.
                            // ---
                            // It can't be added as a solution as that would lead to the key also being added with 'Add' rather
                            // than inside 'Offline'
                            // 
                            string iedevId = row[COL_IFEXISTDEVICEIDS] is DBNull ? null : row[COL_IFEXISTDEVICEIDS].ToString();
                            bool targetHasRequiredDevice = true;
                            if (!String.IsNullOrEmpty(iedevId))
                            {
                                targetHasRequiredDevice = false;

                                // The IfExistDeviceIds check is conceptually equivalent to Target.Device.DeviceId == IfExistDeviceIds[variable].
                                // To reduce the processing times rows are filtered when using Select()
                                foreach (string currentIedevId in iedevId.Split(','))
                                {
                                    var srcRows = dvSearchSrc.Table.Select($"{COL_DEVICEID} LIKE '{TRSrv.EscSqlLikeValue(currentIedevId)}%'");
                                    if (srcRows != null && srcRows.Length > 0)
                                    {
                                        targetHasRequiredDevice = true;
                                        break;
                                    }
                                }
                            }

                            if (!targetHasRequiredDevice) continue;
                        }

                        // Select returned a table row, but callers index into the sorted view.
                        // This maps the table position back to a view position. The scan is
                        // linear, so each hit costs O(view size).
                        var foundRowIndex = row.Table.Rows.IndexOf(row);
                        for (int i = 0; i < dvSearchIn.Count; i++)
                        {
                            if (dvSearchIn[i].Row.Table.Rows.IndexOf(dvSearchIn[i].Row) == foundRowIndex)
                            {
                                foundAt = i;
                                break;
                            }
                        }

                        // The exclusion list only produces a log message. An index that was
                        // already matched can still be returned and reused, so callers that must
                        // not reuse base rows depend on the order of their passes.
                        if (exclusionList != null && exclusionList.Contains(foundAt))
                        {
                            Logger.Default.Verbose($"Found device ID [{dvSearchIn[foundAt][COL_DEVICEID]}] (exclusion list overriden)", false);
                        }

                        // Only the first accepted row is reported. Any other candidates are
                        // ignored.
                        break;
                    }
                }
            }
            // foundAt can stay at -1 even when a row matched, if that row is missing from the view
            // because of the view's row-state filter. In that case the method reports no match.
            return foundAt != -1;
        }

        /// <summary>
        /// The schema comes in two forms. In one, CompHardwareId is a column holding a single
        /// string. In the other, it is a child table linked through Device_Id. The method returns
        /// null, never an empty array, when nothing usable is found.
        /// </summary>
        private static string[] GetCompatibleHardwareIds(DataView dv, DataRowView row)
        {
            // original version
            if (dv.Table.Columns.Contains(COL_COMPHARDWAREID))
            {
                var compHWIds = row[COL_COMPHARDWAREID].ToString();
                if (!string.IsNullOrWhiteSpace(compHWIds))
                {
                    return new string[] { compHWIds };
                }
                return null;
            }

            // new version
            List<string> hwids = new List<string>();
            if (dv.Table.DataSet.Tables.Contains(COL_COMPHARDWAREID))
            {
                // This filter relies on the relation columns that DataSet creates for nested XML,
                // named "Device_Id". Only column 0 of the child table is read.
                var compHwidView = new DataView(dv.Table.DataSet.Tables[COL_COMPHARDWAREID], $"{COL_DEVICE}_Id = {row["Device_Id"]}", string.Empty, DataViewRowState.CurrentRows);
                for (int i = 0; i < compHwidView.Count; i++)
                {
                    var hwid = compHwidView[i][0].ToString();
                    if (!string.IsNullOrWhiteSpace(hwid))
                    {
                        hwids.Add(hwid);
                    }
                }
            }

            if (hwids.Count > 0)
            {
                return hwids.ToArray();
            }

            return null;
        }

        // "USB\\VID_0E0F&PID_8002&MI_00"
        private static bool UsbDeviceWithRevision(string deviceId, out string vendorId, out string productId, out string revisionId)
        {
            vendorId = null;
            productId = null;
            revisionId = null;

            // Each index must be greater than 0, so a match at position 0 does not count. The
            // "\vid_" form needs an enumerator before the backslash.
            var indexVid = deviceId.IndexOf("\\vid_", 0, StringComparison.OrdinalIgnoreCase);
            if (indexVid > 0)
            {
                // All three tokens are looked up independently across the whole string, so their
                // order is not checked.
                var indexPid = deviceId.IndexOf("&pid_", 0, StringComparison.OrdinalIgnoreCase);
                if (indexPid > 0)
                {
                    var indexRev = deviceId.IndexOf("&rev_", 0, StringComparison.OrdinalIgnoreCase);
                    if (indexRev > 0)
                    {
                        // Each field is assumed to be exactly 4 characters. If any token sits
                        // fewer than 4 characters before the end of the string, Substring throws
                        // ArgumentOutOfRangeException.
                        vendorId = deviceId.Substring(indexVid + "\\vid_".Length, 4);
                        productId = deviceId.Substring(indexPid + "&pid_".Length, 4);
                        revisionId = deviceId.Substring(indexRev + "&rev_".Length, 4);
                        return true;
                    }
                }
            }

            return false;
        }

        // UEFI\RES_{357849a2-f523-4ef9-8e09-0be960c2fe68}REV_1A

        private static bool UefiDeviceWithRevision(string deviceId, out string guid, out string revisionId)
        {
            guid = null;
            revisionId = null;

            // The GUID is read as a fixed 36 characters after "\res_{". For example,
            // "UEFI\RES_{357849a2-f523-4ef9-8e09-0be960c2fe68}&REV_1A" gives the GUID text and the
            // revision "1A". A GUID shorter than 36 characters throws.
            var indexRes = deviceId.IndexOf("\\res_{", 0, StringComparison.OrdinalIgnoreCase);
            if (indexRes > 0)
            {
                // The code searches for "&rev_", so an id without '&' before REV, like the sample
                // above the method, returns false.
                var indexRev = deviceId.IndexOf("&rev_", 0, StringComparison.OrdinalIgnoreCase);
                if (indexRev > 0)
                {
                    // guid is 36 characters long
                    guid = deviceId.Substring(indexRes + "\\res_{".Length, 36);
                    // Unlike the USB parser, the revision here is everything after "&rev_", not 4
                    // characters.
                    revisionId = deviceId.Substring(indexRev + "&rev_".Length);
                    return true;
                }
            }

            return false;
        }

        // Validate and store a target device's HardwareId and revision.
        private void ProcessTargetUsbDevice(List<FirmwareDevice> usbDevices, string classGuidTarget, string deviceId, string hardwareId, DataView dv, DataRowView row)
        {
            // usb\vid_0e0f&pid_8002&mi_00
            if (deviceId.IndexOf("usb\\", 0, StringComparison.OrdinalIgnoreCase) != 0 &&
                deviceId.IndexOf("hid\\", 0, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            string usbHardwareId = null;

            if (UsbDeviceWithRevision(deviceId, out string vendorId, out string productId, out string revisionId))
            {
                usbHardwareId = deviceId;
            }

            if (usbHardwareId == null && !string.IsNullOrEmpty(hardwareId) && UsbDeviceWithRevision(hardwareId, out vendorId, out productId, out revisionId))
            {
                usbHardwareId = hardwareId;
            }

            if (usbHardwareId == null)
            {
                var compatIds = GetCompatibleHardwareIds(dv, row);
                if (compatIds != null)
                {
                    foreach (var compatId in compatIds)
                    {
                        if (UsbDeviceWithRevision(compatId, out vendorId, out productId, out revisionId))
                        {
                            usbHardwareId = compatId;
                            break;
                        }
                    }
                }
            }

            if (usbHardwareId != null)
            {
                var item = new FirmwareDevice
                {
                    ClassGuid = classGuidTarget,
                    FriendlyName = row[COL_FRIENDLY_NAME].ToString(),
                    HardwareId = usbHardwareId,
                    VendorId = vendorId,
                    ProductId = productId,
                    RevisionId = revisionId,
                };

                usbDevices.Add(item);
            }
        }

        // Validate and store a target device's HardwareId and revision.
        private void ProcessTargetUefiDevice(List<FirmwareDevice> uefiDevices, string classGuidTarget, string deviceId, string hardwareId, DataView dv, DataRowView row)
        {
            // uefi\res_{357849a2-f523-4ef9-8e09-0be960c2fe68}
            if (deviceId.IndexOf("uefi\\res_{", 0, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }

            string uefiHardwareId = null;

            if (UefiDeviceWithRevision(deviceId, out string guid, out string revisionId))
            {
                uefiHardwareId = deviceId;
            }

            if (uefiHardwareId == null && !string.IsNullOrEmpty(hardwareId) && UefiDeviceWithRevision(hardwareId, out guid, out revisionId))
            {
                uefiHardwareId = hardwareId;
            }

            if (uefiHardwareId == null)
            {
                var compatIds = GetCompatibleHardwareIds(dv, row);
                if (compatIds != null)
                {
                    foreach (var compatId in compatIds)
                    {
                        if (UefiDeviceWithRevision(compatId, out guid, out revisionId))
                        {
                            uefiHardwareId = compatId;
                            break;
                        }
                    }
                }
            }

            if (uefiHardwareId != null)
            {
                // UEFI devices have no vendor, so VendorId is left empty. The GUID is stored in
                // ProductId so both firmware lists share one shape.
                var item = new FirmwareDevice
                {
                    ClassGuid = classGuidTarget,
                    FriendlyName = row[COL_FRIENDLY_NAME].ToString(),
                    HardwareId = uefiHardwareId,
                    VendorId = string.Empty,
                    ProductId = guid,
                    RevisionId = revisionId,
                };
                uefiDevices.Add(item);
            }
        }


		/// <summary>
		/// Compares target data to base data
		/// </summary>
		/// <param name="xmlTarget">Stream reader for target XML</param>
		/// <param name="xmlReference">Stream reader for reference XML</param>
		/// <param name="error">Returns error message if comparison fails</param>
		/// <param name="errorInTarget">Indicates whether error is in target (true) or reference (false)</param>
		/// <param name="param">Optional parameter for additional comparison configuration</param>
		/// <param name="callbacks">Optional callbacks for customizing comparison behavior</param>
		/// <returns>True if comparison succeeds, false otherwise</returns>
        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param =null, CompareCallbacks callbacks=null)
        {
            Logger.Default.WriteLine("Analyzing Device/Drivers information");
            int indexOf;
            error = string.Empty;
            // This is reset on every run. The bus-enumerator-insensitive pass below only runs if
            // this flag is set to true somewhere between here and that pass.
            CmpIgnoreBusEnumerator = false;

            // Load contents of input xml files
            DataSet ds;
            // errorInTarget is set to true before the target load and false after it. That tells
            // the caller which of the two files failed to load.
            errorInTarget = true;
            DataSet dsRef;
            try
            {
                ds = XmlHelper.LoadConfig(xmlTarget, XPATH);
                errorInTarget = false;
                dsRef = XmlHelper.LoadConfig(xmlReference, XPATH);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

            // Create table sorted by ClassGuid followed by DeviceID for fast searching and access of existing Device table
            var dvTarget = GetDataView(ds, DEFAULT_DATA_SORT);
            var dvBase = GetDataView(dsRef, DEFAULT_DATA_SORT);

            // The extension cache and the row map must be built from dvBase before any
            // AddExtensionDriverRecommendationsForDeviceId call in the loop below.
            CacheExtensionDrivers(dvBase);
            BuildRowViewMap(dvBase);

            NotifyGetDataView(callbacks, dvTarget, dvBase);

            // Generate the skeletal table for results of comparing Device tables
            if (DT == null || MergeDT == false)
            {
                // reinitialize the baseline comparison again because of the overridden values after CHEQAMAT.
                OverallResult = CompareResultOverallType.Good;

                DT = CreateResultsTable();
            }

            // Create a list of found base indices so the same base entry is not matched multiple times
            var foundIndices = new List<int>();
            var SameHardwareIdDevices = new string[]{
                @"ROOT\SMARTCARDREADER\"
            };
            var CompositeIgnore = new string[]{
                "USB\\COMPOSITE"
            };
            var ignoreFilter = new string[]
            {
                @"{A87C2E0F-9A46-46B8-8EC4-E33355FBE1F7}\KEYBOARDFILTER\",
            };
            var usbDevices = new List<FirmwareDevice>();
            var uefiDevices = new List<FirmwareDevice>();

            if (dvTarget != null)
            {
                // Loop for each target device record
                for (int i = 0; i < dvTarget.Count; i++)
                {
                    // Get targeted class GUID to help seach into the right class; refers to actual target device
                    string classGuidTarget = dvTarget[i][COL_CLASS_GUID].ToString();
                    string deviceIdTarget = dvTarget[i][COL_DEVICEID].ToString();
                    string hardwareIdTarget = dvTarget[i][COL_HARDWAREID].ToString();

                    var hwidTarget = hardwareIdTarget;
                    // A target hardware id is passed on as a match constraint only for composite
                    // USB devices or the ROOT\SMARTCARDREADER\ family. For everything else it
                    // becomes null, so the hardware id is not required to match.
                    if (!CompositeIgnore.Contains(hardwareIdTarget.ToUpper()))
                        hardwareIdTarget = null;
                    if (hardwareIdTarget == null)
                    {
                        foreach (var hwid in SameHardwareIdDevices)
                        {
                            // The test uses ToUpper with StartsWith. The prefix list entries must
                            // therefore be written in upper case.
                            if (deviceIdTarget.ToUpper().StartsWith(hwid))
                                hardwareIdTarget = dvTarget[i][COL_HARDWAREID].ToString();
                        }
                    }
					// Skip the devices that we dont want to check (Keyboard filter and any other devices listed in this filter)
					var ignoreDevice = false;
                    foreach (var filter in ignoreFilter)
                        if (deviceIdTarget.StartsWith(filter, StringComparison.OrdinalIgnoreCase))
                            ignoreDevice = true;
                    if (ignoreDevice)
                    {
                        Logger.Default.Verbose($"Not added because in ignore list [" + deviceIdTarget + "]", false);
                        continue;
                    }

                    // Do not match %REV value for speed, but also to be more flexible
                    bool hasTargetClassGuid = classGuidTarget != CLASS_GUID_NO_DRIVER;
                    // Firmware lists are only collected for devices that have a driver class.
                    if (hasTargetClassGuid)
                    {
                        ProcessTargetUsbDevice(usbDevices, classGuidTarget, deviceIdTarget, hwidTarget, dvTarget, dvTarget[i]);
                        ProcessTargetUefiDevice(uefiDevices, classGuidTarget, deviceIdTarget, hwidTarget, dvTarget, dvTarget[i]);
                    }
                    // Search each device, from more-restrictive to less-restrictive matching
                    if ( (
                            hasTargetClassGuid
                            && FindDevice(dvBase, dvTarget, classGuidTarget, hwidTarget, foundIndices, out indexOf, ignoreRevInstance: false, ignoreSubsysAndRevision: false, ignoreSubsysOnly: false, ignoreEnumerator: false, hardwareId: null, matchExtensionDrivers: false, useBaseAsIs: true)
                        )   // Pass1.1 Match Class GUID
                        || FindDevice(dvBase, dvTarget, null, hwidTarget, foundIndices, out indexOf, true, false, false, false, null, false, true)				// Pass1.2; Ignore Class GUID; Keep Bus Enumerator; but ignore %REV
                        || FindDevice(dvBase, dvTarget, null, hwidTarget, foundIndices, out indexOf, false, false, false, false, null, false, true)				// Pass1.3; Ignore Class GUID; Keep Bus Enumerator; Keep %REV
                        || FindDevice(dvBase, dvTarget, classGuidTarget, deviceIdTarget, foundIndices, out indexOf, false, false, true, false, hardwareIdTarget, false, true)		// Pass2.1; Ignore %12-17xx because of  PCI\VEN_8086&DEV_282A&SUBSYS_226A8086

                        // !!!NOTE!!!: The device insertion only allows the last device to be inserted due to deviceId collisions.  
                        // Example:  in the base, there are two items with the same deviceId = USB\Vid8086, but with different serial LUNs
                        // USB\Vid8086                                  California
                        // USB\Vid8086&proj_OT-13-2503                  California
                        // the compare will only result with 1 entry into table
                        // USB\Vid8086                                  Austin
                        // USB\Vid8086&proj_OT-13-2503                  Austin

                        || FindDevice(dvBase, dvTarget, null, hwidTarget, foundIndices, out indexOf, false, true, false, false, null, false, false)					// Pass3.1; Ignore Class GUID; Use %SUBSYS; Keep Bus Enumerator; but ignore %REV
                    )
                    {
                        CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                        foundIndices.Add(indexOf);
                        Logger.Default.Verbose($"Case 1 use HWID: Added because found in base  [{deviceIdTarget}][{hwidTarget}] \r\nbase:[{dvBase[indexOf][COL_DEVICEID]}]", false);

                        // Add extension driver recommendations for this device
                        AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                        
                    }
                    else if (FindDevice(dvBase, dvTarget, classGuidTarget, deviceIdTarget, foundIndices, out indexOf, false, false, false, false, hardwareIdTarget, false, true))			// Pass3.2 Match Class GUID using hardwareid
                    {
                        CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                        foundIndices.Add(indexOf);
                        Logger.Default.Verbose($"Case 2 use DeviceId: Added because found in base [{deviceIdTarget}] \r\nbase:[{dvBase[indexOf][COL_DEVICEID]}]", false);

                        // Add extension driver recommendations for this device
                        AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                    }
                    else if (!(!hasTargetClassGuid && FindDevice(dvBase, dvTarget, null, deviceIdTarget, null, out indexOf, false, false, false, false, hardwareIdTarget, false, true)))												// Check whether the target has a driver or not.i.e. COMPLETELY skip and consider to comparison if the target doesn't have a driver
                    {
                        if (hasTargetClassGuid && FindDevice(dvBase, dvTarget, classGuidTarget, deviceIdTarget, foundIndices, out indexOf, true, false, false, false, hardwareIdTarget, false, true)	// Pass4.1 Ignore %REV; Keep the subsytem deviceId which wasn't mapped
                            || FindDevice(dvBase, dvTarget, null, deviceIdTarget, null, out indexOf, true, false, false, false, hardwareIdTarget, false, true)				// Pass4.2 Keep the subsytem deviceId which wasnt mapped,,, but ignore %REV.  i.e. 100s, 200s
                        )
                        {
                            CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                            foundIndices.Add(indexOf);
                            Logger.Default.Verbose($"Case 3 ignore &REV: Added because found in base [{dvTarget[i][COL_DEVICEID]}]\r\n base:[{dvBase[indexOf][COL_DEVICEID]}]]", false);
                            AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                        }
                        else if (hasTargetClassGuid && FindDevice(dvBase, dvTarget, classGuidTarget, deviceIdTarget, foundIndices, out indexOf, true, true, false, false, hardwareIdTarget, false, true)	// Pass5.1 Removing &REV and/or %SUBSYS, meaning silicon repair type device for the 100 and 200s, we basically break down errata based on class guid.
                            || FindDevice(dvBase, dvTarget, null, deviceIdTarget, null, out indexOf, true, true, false, false, hardwareIdTarget, false, true)	// Pass5.2 Removing &REV and/or %SUBSYS, meaning silicon repair type device for the 100 and 200s, we basically break down errata based on class guid.
                        )
                        {
                            CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                            foundIndices.Add(indexOf);
                            Logger.Default.Verbose($"Case 4 ignore &REV: Added because found in base [{dvTarget[i][COL_DEVICEID]}]\r\n base: [{dvBase[indexOf][COL_DEVICEID]}]", false);

                            // Add extension driver recommendations for this device
                            AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                        }
                        else if (hasTargetClassGuid && FindDevice(dvBase, dvTarget, classGuidTarget, deviceIdTarget, foundIndices, out indexOf, false, false, true, false, hardwareIdTarget, false, true)	//Pass6.1 Remove Subsytsem device, but allow &REV, Presario type, silicon repair
                            || FindDevice(dvBase, dvTarget, null, deviceIdTarget, null, out indexOf, false, false, true, false, hardwareIdTarget, false, true)	//Pass6.2 Remove Subsytsem device, but allow &REV, Presario type, silicon repair
                        )
                        {
                            CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                            foundIndices.Add(indexOf);
                            Logger.Default.Verbose(
                                $"Case 5 ignore &SUBSYS but keep &REV: Added because found in base [{dvTarget[i][COL_DEVICEID]}]\r\nbase: base:[{dvBase[indexOf][COL_DEVICEID]}]", false);

                            // Add extension driver recommendations for this device
                            AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                        }
                        else
                        {
                            // This is a workaround for the target HD Audio\Function_01&Ven_111D&Dev_AE58&SubSys_103C829E&Rev_1003 missing a driver
                            // and because the device is in the IgnoreExceptList in the report;  When the target bus enumerator is HDAUDIO and the base bus enumerator is INTELAUDIO
                            // the target device is considered missing
                            // The concern is whether this kind of comparison would cause issues for desktop or some other platforms. 
                            // it is possbile that a device ID adjustment for base comparison in the code and in the mapping file could resolve this
                            if (CmpIgnoreBusEnumerator &&
                                (hasTargetClassGuid && FindDevice(dvBase, dvTarget, classGuidTarget, deviceIdTarget, foundIndices, out indexOf, true, false, false, true, hardwareIdTarget, false, true)	//Pass6.5 // bus enumerator and Ignore %REV
                                || FindDevice(dvBase, dvTarget, null, deviceIdTarget, null, out indexOf, true, false, false, true, hardwareIdTarget, false, true)))
                            {
                                CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                                foundIndices.Add(indexOf);
                                Logger.Default.Verbose(
                                    $"Case 6 bus enumerator and &REV: Added because found in base [{dvTarget[i][COL_DEVICEID]}]\r\nbase: base:[{dvBase[indexOf][COL_DEVICEID]}]", false);

                                // Add extension driver recommendations for this device
                                AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                            }
                            else
                            {
                                // Check if this device is in Base's CompHardwareIds - if so replace the ids with the target ids
                                var compIdTargets = GetCompatibleHardwareIds(dvTarget, dvTarget[i]);
                                bool found = false;

                                if (compIdTargets != null)
                                {
                                    foreach (var devId in compIdTargets)
                                    {
                                        // Each compatible id is tried in turn as if it were the
                                        // device id. The first one that matches stops the search.
                                        if ( (hasTargetClassGuid && FindDevice(dvBase, dvTarget, classGuidTarget, devId, foundIndices, out indexOf, false, false, false, false, hardwareIdTarget, false, true))		// Pass7.1
                                            || FindDevice(dvBase, dvTarget, null, devId, foundIndices, out indexOf, false, false, false, false, hardwareIdTarget, false, true)		// Pass7.2
                                        )
                                        {
                                            CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                                            foundIndices.Add(indexOf);
                                            Logger.Default.Verbose(
                                                $"Case 7 found compHwId: Added because found in base [{dvTarget[i][COL_DEVICEID]}] [{devId}] \r\n base:[{dvBase[indexOf][COL_DEVICEID]}]", false);
                                            found = true;
                                            // Add extension driver recommendations for this device
                                            AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                                            break;
                                        }
                                    }
                                }

                                if (found == false)
                                {
                                    // If it is an offline device (MCU etc.) then don't show, always considered a DeviceManager "Unknown Device"
                                    // This is specific to TS/ZDevcon target setup, not really usable at the field, but really only from the factory / restore
									bool addDevice = true;


									// An Offline column value that is not numeric or is 0 counts
									// as online, so the device is added.
									if (dvTarget.Table.Columns.Contains(COL_OFFLINE) && int.TryParse(dvTarget[i][COL_OFFLINE].ToString(), out int offlineDevice))
                                    {
                                        if (offlineDevice != 0)
                                        {
                                            addDevice = false;
                                            Logger.Default.Verbose($"Don't add because is offline [{dvTarget[i][COL_DEVICEID]}]", false);
                                        }
                                    }

                                    if (addDevice)
                                    {
                                        Logger.Default.Verbose($"Case 8 Add to target only because compHwId not found [{dvTarget[i][COL_DEVICEID]}]", false);
                                        AddDeviceToResultTable(DT, dvTarget, i, (int)CompareResultType.InTargetOnly);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Make a recommendation for this device that was found in base
                        CompareAndAddDeviceToResultTable(dvTarget, i, dvBase, indexOf);
                        foundIndices.Add(indexOf);
                        Logger.Default.Verbose($"Case 9: Added because found in base; target does not have driver [{dvTarget[i][COL_DEVICEID]}]\r\nbase:base:[{dvBase[indexOf][COL_DEVICEID]}]", false);
                        AddExtensionDriverRecommendationsForDeviceId(dvTarget, i, dvBase, indexOf);
                    }
                }
            }
            // Remove any offline recommendations that are in the installed recommendations
            RemoveOfflineRecommendationsForInstalledSolutions(DT);

            UsbDevices = usbDevices.ToArray();
            UefiDevices = uefiDevices.ToArray();

            // Debug looks through the already added entries
            Logger.Default.Verbose($"Debug Before Base Added {DT.Rows.Count} ", false);
            foreach (DataRow row in DT.Rows)
            {
                Logger.Default.Verbose($"\t\t{row[COL_FRIENDLY_NAME]}\t{row[COL_DEVICEID]}", false);
            }

            // Find all unique record from base not in foundIndices
            if (dvBase != null)
            {   
                Logger.Default.Verbose($"Base only ", false);

                // A base entry with an empty ClassDesc is never reported as base-only.
                for (int i = 0; i < dvBase.Count; i++)
                {
                    if (!foundIndices.Contains(i) && string.IsNullOrEmpty(dvBase[i][COL_CLASS_DESC].ToString()) == false)
                    {
                        AddDeviceToResultTable(DT, dvBase, i, (int)CompareResultType.InBaseOnly);
                        Logger.Default.Verbose($"baseonly\t\t{dvBase[i][COL_FRIENDLY_NAME]}\t{dvBase[i][COL_DEVICEID]}", false);
                    }
                }
            }

            Logger.Default.Verbose($"Debug After Base added {DT.Rows.Count} ", false);


            return true;
        }

        // Sets the update recommendation only if the item is found in the DT.
        private void SetUpdateRecommendation(KnowledgeBase.KBDriver kb, KnowledgeBase.KBInfo kbInfo)
        {
            foreach (DataRow row in DT.Rows)
            {
                var deviceId = row[COL_DEVICEID].ToString();
                var classGuid = row[COL_CLASS_GUID].ToString();

                // Rows found only in the base are skipped. Update rules apply only to devices that
                // exist on the target.
                if ((CompareResultType)row["CompareResultType"] != CompareResultType.InBaseOnly)
                {
                    if (CompareDeviceId(deviceId, kb.DeviceId, true) == 0)
                    {
                        if (string.IsNullOrEmpty(kb.ClassGuid) || CompareClassGuid(classGuid, kb.ClassGuid) == 0)
                        {
                            if (string.IsNullOrEmpty(kb.DriverVersion) == false)
                            {
                                // target driver version >= Knowledge Base driver           => no update
                                string verTarget = row[COL_DRIVER_VERSION_TARGET].ToString();
                                if (String.IsNullOrEmpty(verTarget) == false)
                                {
                                    if (TRSrv.CompareVersion(verTarget, kb.DriverVersion, false) >= 0)
                                    {
                                        continue;
                                    }
                                }

                                // base driver version (reference) != Knowledge Base driver            => no update
                                string verBase = row[COL_DRIVER_VERSION_BASE].ToString();
                                if (String.IsNullOrEmpty(verBase) == false)
                                {
                                    if (TRSrv.CompareVersion(verBase, kb.DriverVersion, false) != 0)
                                    {
                                        continue;
                                    }
                                }
                            }
                            // A KB type of Undefined leaves the recommendation alone, but its
                            // comments are still applied.
                            if (kbInfo.Type != KnowledgeBase.KnowledgeType.Undefined)
                            {
                                bool critical = (kbInfo.Type == KnowledgeBase.KnowledgeType.Critical);
                                RecommendationRowMethods.RecommendationOutOfDate(row, critical, null);
                                OverallResult = CompareOverallResultTypeMethods.Update(OverallResult, critical);
                            }
                            if (string.IsNullOrEmpty(kbInfo.Comments) == false)
                            {
                                row["RecommendationComments"] = kbInfo.Comments;
                            }
                        }
                    }
                }
            }
        }

        // Sets the recommendations for new items that are not in the DT.
        private void SetAddRecommendation(KnowledgeBase.KBDriver kb, KnowledgeBase.KBInfo kbInfo)
        {
            // Only Recommended and Critical KB types can add a device.
            if (kbInfo.Type != KnowledgeBase.KnowledgeType.Recommended && kbInfo.Type != KnowledgeBase.KnowledgeType.Critical)
                return;

            foreach (DataRow row in DT.Rows)
            {
                var deviceId = row[COL_DEVICEID].ToString();
                var hardwareId = row[COL_HARDWAREID].ToString();
                var classGuid = row[COL_CLASS_GUID].ToString();

                // A base-only row matches on either its hardware id or its device id. A target row
                // qualifies only when it has no driver, shown by CLASS_GUID_NO_DRIVER, and its
                // device id matches.
                if ((CompareResultType)row["CompareResultType"] == CompareResultType.InBaseOnly)
                {
                    if (!(!string.IsNullOrEmpty(hardwareId) && CompareDeviceId(hardwareId, kb.DeviceId, true) == 0)
                        && !(!string.IsNullOrEmpty(deviceId) && CompareDeviceId(deviceId, kb.DeviceId, true) == 0))
                    {
                        continue;
                    }
                }
                else if (classGuid != CLASS_GUID_NO_DRIVER || CompareDeviceId(deviceId, kb.DeviceId, true) != 0)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(kb.DriverDate) == false)
                {
                    // driver date < Knowledge base driver date
                    string date = row[COL_DRIVER_DATE_BASE].ToString();
                    if (string.IsNullOrEmpty(date) == false && TRSrv.CompareDate(date, kb.DriverDate) >= 0)
                    {
                        continue;
                    }
                }

                if (string.IsNullOrEmpty(kb.ClassName) == false)
                {
                    row[COL_CLASS_NAME] = kb.ClassName;
                }

                if (string.IsNullOrEmpty(kb.ClassDesc) == false)
                {
                    row[COL_CLASS_DESC] = kb.ClassDesc;
                }

                if (string.IsNullOrEmpty(kb.FriendlyName) == false)
                {
                    row[COL_FRIENDLY_NAME] = kb.FriendlyName;
                }

                if (string.IsNullOrEmpty(kb.Manufacturer) == false)
                {
                    row[COL_MANUFACTURER_BASE] = kb.Manufacturer;
                }

                if (string.IsNullOrEmpty(kb.DriverProvider) == false)
                {
                    row[COL_DRIVER_PROVIDER_BASE] = kb.DriverProvider;
                }

                if (string.IsNullOrEmpty(kb.DriverDate) == false)
                {
                    row[COL_DRIVER_DATE_BASE] = kb.DriverDate;
                }

                if (string.IsNullOrEmpty(kb.DriverVersion) == false)
                {
                    row[COL_DRIVER_VERSION_BASE] = kb.DriverVersion;
                }


                // The combined display columns get an empty target side, because the device has no
                // target driver.
                if (string.IsNullOrEmpty(kb.Manufacturer) == false)
                {
                    row[COL_MANUFACTURER] = CompareResult.JoinTargetAndReference(string.Empty, kb.Manufacturer);
                }

                if (string.IsNullOrEmpty(kb.DriverProvider) == false)
                {
                    row[COL_DRIVER_PROVIDER] = CompareResult.JoinTargetAndReference(string.Empty, kb.DriverProvider);
                }

                if (string.IsNullOrEmpty(kb.DriverDate) == false)
                {
                    row[COL_DRIVER_DATE] = CompareResult.JoinTargetAndReference(string.Empty, kb.DriverDate);
                }

                if (string.IsNullOrEmpty(kb.DriverVersion) == false)
                {
                    row[COL_DRIVER_VERSION] = CompareResult.JoinTargetAndReference(string.Empty, kb.DriverVersion);
                }

                row["CompareResultType"] = (int)CompareResultType.Missing;
                OverallResult = CompareOverallResultTypeMethods.Warning(OverallResult);
                row["Recommendation"] = (int)RecommendationType.AddRecommended;
                row["RecommendationComments"] = Resources.Strings.HP_INSTALL_RECOMMENDED;


                // Critical replaces the Recommended values set just above. It also raises the
                // overall result to error.
                if (kbInfo.Type == KnowledgeBase.KnowledgeType.Critical)
                {
                    OverallResult = CompareOverallResultTypeMethods.Error(OverallResult);
                    row["Recommendation"] = (int)RecommendationType.AddCriticalRecommended;
                    row["RecommendationComments"] = Resources.Strings.HP_INSTALL_CRITICAL;
                }

                if (kb.Solutions != null && kb.Solutions.UpdatesInfo != null && kb.Solutions.UpdatesInfo.Length > 0)
                {
                    List<SolutionSoftpaq> list = new List<SolutionSoftpaq>();

                    foreach (Solution.UpdateInfo solution in kb.Solutions.UpdatesInfo)
                    {
                        SolutionSoftpaq pSol = new SolutionSoftpaq(Solution.SolutionType.Softpaq, null)
                        {
                            Info = solution
                        };

                        list.Add(pSol);
                    }

                    row["Solutions"] = list;
                }


                // KB comments take priority over the generic Microsoft-update text. Either one
                // replaces the install comment set above.
                if (string.IsNullOrEmpty(kbInfo.Comments) == false)
                {
                    row["RecommendationComments"] = kbInfo.Comments;
                }
                else if (string.IsNullOrEmpty(kb.DriverProvider) == false && TRSrv.IsProviderMicrosoft(kb.DriverProvider))
                {
                    row["RecommendationComments"] = Resources.Strings.MICROSOFT_UPDATE_RECOMMENDED;
                }
            }
        }

        // If the action is recommended, add the appropriate knowledge 
        private void SetRecommendation(KnowledgeBase.KBDriver kb, KnowledgeBase.KBInfo kbInfo)
        {
            switch (kbInfo.Action)
            {
                case KnowledgeBase.Action.Recommended:
                case KnowledgeBase.Action.Critical:
                    SetAddRecommendation(kb, kbInfo);
                    break;
                case KnowledgeBase.Action.Update:
                    SetUpdateRecommendation(kb, kbInfo);
                    break;
            }
        }

        /// <summary>
        /// Determines the correct recommendation for the comparison items in the DT
        /// </summary>
        public override void GetRecommendations()
        {
            Logger.Default.WriteLine("Setting up recommendations for Devices");

            // This Function sets "DoNotShow" default for items that are not Out-of-Date or Missing
            base.GetRecommendations();

            // KB rules run first. The extension pass then caches the device ids that already have
            // recommendations, so this order is required.
            ApplyKnowledgeBaseRecommendations();
            ApplyExtensionDriverRecommendations();
        }

        private void ApplyKnowledgeBaseRecommendations()
        {
            KnowledgeBase.KBDriver[] kBs = KnowledgeBase.Items.Drivers;
            // An empty KB array returns early. That skips the ignore and inf-required pass below
            // as well.
            if (kBs.Length == 0)
                return;

            // Update recommendations from the KnowledgeBase
            foreach (KnowledgeBase.KBDriver kb in kBs)
            {
                if (string.IsNullOrEmpty(kb.DeviceId) == false)
                {
                    // Only entries with Include mode are applied here. Ignore, IgnoreExcept and
                    // InfRequired are handled in the next loop.
                    var kbInfo = KnowledgeBase.Instance.ProcessKBInfos(kb.Info, KnowledgeBase.Action.Undefined);	// Info calculated based on PL
                    if (kbInfo != null && kb.Mode == KnowledgeBase.KBDriverModes.Include)
                    {
                        SetRecommendation(kb, kbInfo);
                    }
                }
            }

            // Second, remove Ignore devices
            var rows = new List<DataRow>();

            foreach (DataRow row in DT.Rows)
            {
                // A row whose Offline target value is DBNull counts as online.
                var targetOffline = !(row[COL_OFFLINE_TARGET] is DBNull) ? (int)row[COL_OFFLINE_TARGET] != 0 : false;
                List<SolutionSoftpaq> solutions = null;
                if (!(row["Solutions"] is DBNull))
                {
                    solutions = (List<SolutionSoftpaq>)row["Solutions"];
                }
                var classGuid = row[COL_CLASS_GUID].ToString();
                var deviceId = row[COL_DEVICEID].ToString();

                // ignore offline device from checking those in kb ignore filter
                // set the solution -> inf install required                
                if (IgnoreDeviceFromKb(
                     classGuid,
                     deviceId,
                     targetOffline,
                     solutions))
                {
                    // Rows are collected and removed after the loop, because removing them while
                    // iterating DT.Rows would throw.
                    rows.Add(row);
                }
                else if (DeviceRequireInfInstallFromKb(deviceId,solutions))
                {
                    string informativeMsg = row["RecommendationComments"].ToString();
                    if (string.IsNullOrEmpty(informativeMsg))
                        informativeMsg = Resources.Strings.INF_INSTALL_REQUIRED;
                    else
                        informativeMsg = informativeMsg + " - " + Resources.Strings.INF_INSTALL_REQUIRED;
                    row["RecommendationComments"] = informativeMsg;
                }
            }

            foreach (DataRow row in rows)
            {
                DT.Rows.Remove(row);
            }
        }

        #region Extension driver recommendation helpers

        /// <summary>
        /// Orchestrates all post-processing steps for extension driver recommendations
        /// </summary>
        private void ApplyExtensionDriverRecommendations()
        {
            // Detail file information must be cached before the removal and add steps read it.
            // Base device ids must be cached before the adds are filtered against them.
            CacheDetailFileInformation();
            CacheBaseDriverDeviceIds();
            RemoveInstalledDriverRecommendations();
            AddMissingOrOutdatedExtensionDriverRecommendations();
        }

        /// <summary>
        /// Iterates DT rows and removes any solutions whose driver files are
        /// present and up-to-date on disk, as reported by DetailFileInformationCollection.
        /// </summary>
        private void RemoveInstalledDriverRecommendations()
        {
            foreach (DataRow row in DT.Rows)
            {
                var solutions = row["Solutions"] as List<SolutionSoftpaq>;
                if (solutions == null) continue;

                // The list is changed in place. It is the same list object stored in the row, and
                // it may be shared with other rows that hold the same solutions.
                solutions.RemoveAll(sp =>
                {
                    var details = GetDetailFileInformationForSoftPaq(sp.Info.Id);
                    return details != null && IsDriverFilePresentAndUpToDate(details);
                });

                // If all solutions were removed, mark the row as already installed
                if (solutions.Count == 0)
                {
                    // Here the enum value is stored, not an int cast as in other places.
                    row["Recommendation"] = RecommendationType.RemoveRecommended;
                    row["RecommendationComments"] = Resources.Strings.EXTENSION_DRIVER_ALREADY_INSTALLED;
                }
            }
        }

        /// <summary>
        /// Iterates extension solution entries and:
        ///   1. Skips if the matching extension device is already in DT
        ///   2. Skips unless the matched base device has a recommendation
        ///   3. Calls AddExtensionDriverRecommendation if the driver files are missing or outdated
        /// </summary>
        private void AddMissingOrOutdatedExtensionDriverRecommendations()
        {
            // For each unique extension SoftPaq, a recommendation is added only when all of these
            // hold: its owning extension row is not already in DT, its parent device has a
            // recommendation, and its files are missing or outdated. SoftPaqs with no detail
            // information are skipped.
            foreach (var softpaq in extensionSoftpaqs)
            {
                // Find the matching Extension row to determine which matched device it belongs to
                DataRow extensionRow = null;

                if (extensionDriverCache != null)
                {
                    foreach (var cached in extensionDriverCache)
                    {
                        var cachedRow = cached.row;
                        // Get the DataRowView for this Extension row from the mapping
                        if (rowToViewMap != null && rowToViewMap.TryGetValue(cachedRow, out var cachedView))
                        {
                            var cachedSolutions = Solutions.GetSolutions(cachedView);
                            if (cachedSolutions != null &&
                                cachedSolutions.Any(s => s.Info.Id.Equals(softpaq.Info.Id, StringComparison.OrdinalIgnoreCase)))
                            {
                                extensionRow = cachedRow;
                                break;
                            }
                        }
                    }
                }

                if (extensionRow != null)
                {
                    // Found the matched Extension row - check if it's recommended
                    var extDeviceId = extensionRow[COL_DEVICEID].ToString();
                    var extClassGuid = extensionRow[COL_CLASS_GUID].ToString();

                    // Check if this Extension device is in DT as a recommendation
                    if (IsDeviceRecommended(extDeviceId, extClassGuid))
                        continue;

                    // Only evaluate extension solutions whose matched device id maps to a base driver recommendation (any non-None recommendation).
                    if (!HasMatchingBaseDriverRecommended(softpaq))
                        continue;

                    var details = GetDetailFileInformationForSoftPaq(softpaq.Info.Id);
                    if (details == null || IsDriverFilePresentAndUpToDate(details))
                        continue;

                    AddExtensionDriverRecommendation(softpaq);
                }
            }
        }

        /// <summary>
        /// Returns true if the given extension SoftPaq maps to a base device ID that
        /// has already been recommended in DT (i.e. the original matched device row
        /// to which this extension applied has a non-None recommendation).
        /// </summary>
        private bool HasMatchingBaseDriverRecommended(SolutionSoftpaq extensionSoftpaq)
        {
            if (softpaqToDeviceMap == null || recommendedBaseDeviceIds == null)
                return false;

            // Locate the matched device for this extension SoftPaq.
            if (!softpaqToDeviceMap.TryGetValue(extensionSoftpaq.Info.Id, out var deviceIdentifier))
                return false;

            // Any presence in the set means at least one recommendation existed.
            return recommendedBaseDeviceIds.Contains(deviceIdentifier);
        }

        /// <summary>
        /// Checks if the specified device is already recommended in DT.
        /// </summary>
        private bool IsDeviceRecommended(string deviceId, string classGuid)
        {
            // The comparison is exact, apart from letter case, on device id and class GUID. It is
            // a linear scan of DT.
            foreach (DataRow row in DT.Rows)
            {
                if (row[COL_DEVICEID].ToString().Equals(deviceId, StringComparison.OrdinalIgnoreCase) &&
                    row[COL_CLASS_GUID].ToString().Equals(classGuid, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a DT row recommending an extension driver based on the Solutions information.
        /// </summary>
        /// <param name="softpaq">The extension SoftPaq</param>
        private void AddExtensionDriverRecommendation(SolutionSoftpaq softpaq)
        {
            // Find the matching device ID and class GUID from the cached extension rows
            System.Data.DataRow matchedDeviceRow = null;
            IXVEVO.Manageability.Data.ComplexDataClasses.DeviceIdentifier matchedIdentifier = null;

            if (extensionDriverCache != null)
            {
                foreach (var cached in extensionDriverCache)
                {
                    var extRow = cached.row;
                    var extIdentifier = cached.parsedDeviceId;
                    // Get the DataRowView for this Extension row from the mapping
                    if (rowToViewMap != null && rowToViewMap.TryGetValue(extRow, out var cachedView))
                    {
                        var solutions = Solutions.GetSolutions(cachedView);
                        if (solutions != null &&
                            solutions.Any(s => s.Info.Id.Equals(softpaq.Info.Id, StringComparison.OrdinalIgnoreCase)))
                        {
                            matchedDeviceRow = extRow;
                            matchedIdentifier = extIdentifier;
                            break;
                        }
                    }
                }
            }

            if (matchedDeviceRow == null)
            {
                Logger.Default.WriteLine($"Cannot add extension driver recommendation: device row not found for SoftPaq {softpaq.Info.Id}");
                return;
            }

            // Find the matching device ID in target DT
            System.Data.DataRow targetRow = null;
            var devId = matchedDeviceRow[COL_DEVICEID].ToString();
            foreach (DataRow dtRow in DT.Rows)
            {
                if (dtRow[COL_CLASS_NAME].ToString().Equals(CLASS_EXTENSION, StringComparison.OrdinalIgnoreCase))
                    continue; // Skip Extension rows
                
                var targetDeviceId = dtRow[COL_DEVICEID].ToString();

                bool sameId = false;
                // Parsed identifiers are preferred. The string comparison is a fallback when
                // parsing fails or the identifiers differ.
                if (matchedIdentifier != null && TryCreateDeviceIdentifier(targetDeviceId, out var devIdTarget))
                {
                    sameId = matchedIdentifier == devIdTarget;
                }

                if (!sameId)
                    sameId = CompareDeviceId(devId, targetDeviceId, true) == 0;


                if (sameId)
                {
                    targetRow = dtRow;
                    break;
                }
            }

            if (targetRow == null)
            {
                Logger.Default.Verbose($"Extension driver {softpaq.Info.Id} not added: no matching device ID in target");
                return;
            }

            // Create new DT row from the matching device row, preserving exact column structure
            DataRow newRow = DT.NewRow();
            
            // Copy identifying columns from the matched row
            newRow[COL_CLASS_GUID] = matchedDeviceRow[COL_CLASS_GUID];
            newRow[COL_CLASS_NAME] = matchedDeviceRow[COL_CLASS_NAME];
            newRow[COL_CLASS_DESC] = matchedDeviceRow[COL_CLASS_DESC];
            newRow[COL_FRIENDLY_NAME] = matchedDeviceRow[COL_FRIENDLY_NAME];
            newRow[COL_DEVICEID] = matchedDeviceRow[COL_DEVICEID];
            newRow[COL_HARDWAREID] = matchedDeviceRow[COL_HARDWAREID];
            
            // Set base values from Extension driver
            newRow[COL_MANUFACTURER_BASE] = matchedDeviceRow[COL_MANUFACTURER];
            newRow[COL_DRIVER_PROVIDER_BASE] = matchedDeviceRow[COL_DRIVER_PROVIDER];
            newRow[COL_DRIVER_DATE_BASE] = matchedDeviceRow[COL_DRIVER_DATE];
            newRow[COL_DRIVER_VERSION_BASE] = matchedDeviceRow[COL_DRIVER_VERSION];
            
            // Copy target values from target device
            newRow[COL_MANUFACTURER_TARGET] = targetRow[COL_MANUFACTURER_TARGET];
            newRow[COL_DRIVER_PROVIDER_TARGET] = targetRow[COL_DRIVER_PROVIDER_TARGET];
            newRow[COL_DRIVER_DATE_TARGET] = targetRow[COL_DRIVER_DATE_TARGET];
            newRow[COL_DRIVER_VERSION_TARGET] = targetRow[COL_DRIVER_VERSION_TARGET];
            
            // Set combined display fields
            newRow[COL_MANUFACTURER] = CompareResult.JoinTargetAndReference(
                targetRow[COL_MANUFACTURER_TARGET].ToString(),
                matchedDeviceRow[COL_MANUFACTURER].ToString());
            newRow[COL_DRIVER_PROVIDER] = CompareResult.JoinTargetAndReference(
                targetRow[COL_DRIVER_PROVIDER_TARGET].ToString(),
                matchedDeviceRow[COL_DRIVER_PROVIDER].ToString());
            newRow[COL_DRIVER_DATE] = CompareResult.JoinTargetAndReference(
                targetRow[COL_DRIVER_DATE_TARGET].ToString(),
                matchedDeviceRow[COL_DRIVER_DATE].ToString());
            newRow[COL_DRIVER_VERSION] = CompareResult.JoinTargetAndReference(
                targetRow[COL_DRIVER_VERSION_TARGET].ToString(),
                matchedDeviceRow[COL_DRIVER_VERSION].ToString());
            
            // Set Offline columns: Target gets copied from matched row, Base gets 0 (default)
            newRow[COL_OFFLINE_TARGET] = targetRow[COL_OFFLINE_TARGET];
            newRow[COL_OFFLINE_BASE] = 0;
            
            // Set comparison flags (all different - this is a "missing" driver scenario)
            newRow[COL_SAME_MANUFACTURER] = 0;
            newRow[COL_SAME_DRIVER_PROVIDER] = 0;
            newRow[COL_SAME_DRIVER_DATE] = 0;
            newRow[COL_SAME_DRIVER_VERSION] = 0;
            
            // Set solution and recommendation
            softpaq.Info.Category = CLASS_EXTENSION;
            newRow["Solutions"] = new List<SolutionSoftpaq> { softpaq };
            newRow["Recommendation"] = IXVEVO.ImageAssistant.ImagePal.ViewModels.RecommendationType.AddRecommended;
            newRow["RecommendationComments"] = Resources.Strings.EXTENSION_DRIVER_MISSING_OR_OUTDATED;
            newRow["CompareResultType"] = (int)CompareResultType.Missing;

            DT.Rows.Add(newRow);
            
            Logger.Default.WriteLine($"Added extension driver recommendation: {newRow[COL_FRIENDLY_NAME]} (SoftPaq: {softpaq.Info.Id})");
        }

        /// <summary>
        /// Gets DetailFileInformation for a given SoftPaq ID from the cached detail map.
        /// Returns null if not found.
        /// </summary>
        private List<DetailFileInfo> GetDetailFileInformationForSoftPaq(string softPaqId)
        {
            if (string.IsNullOrEmpty(softPaqId)) return null;
            return softpaqToDetailMap != null && softpaqToDetailMap.TryGetValue(softPaqId, out var details)
                ? details
                : null;
        }

        /// <summary>
        /// Checks if the driver file described by details is present on disk and not outdated.
        /// </summary>
        private bool IsDriverFilePresentAndUpToDate(IEnumerable<DetailFileInfo> details)
        {
            // When a SoftPaq has no details, it counts as not installed. An empty list counts as
            // installed.
            if (details == null) return false;

            foreach (var fileInfo in details)
            {
                if (!fileInfo.Exists || fileInfo.IsOutdated)
                        return false;
            }

            return true;
        }
        #endregion Extension driver recommendation helpers

		/// <summary>
		/// Generates HTML summary of device comparison results
		/// </summary>
		/// <param name="workFlow">Current workflow control instance</param>
		/// <returns>SummaryDisplay containing HTML-formatted summary text</returns>
        public SummaryDisplay GetSummary(IWorkflowCtrl workFlow)
        {
            // Passing false makes the AnalyzeImage workflow use the distinct, filtered counts that
            // the summary shows.
            var stat = GetStatistics(workFlow, false);	// for any of the device recommendations that are just warnings, do not consider

            ResultsHtml = new StringBuilder();
            var summary = new SummaryDisplay
            {
                MissingLabel = workFlow.WorkFlow == WorkFlowType.OSMigration ? Resources.Strings.RECOMMENDED : Resources.Strings.MISSING_DRIVERS,
                MissingRecommendationsCount = stat.YellowBangRecommendation > 0 ? stat.YellowBangRecommendation.ToString() : "0",
                MissingSoftPaqsCount = stat.YellowBangSoftPaq > 0 ? stat.YellowBangSoftPaq.ToString() : "0",
                MissingFontColor = (stat.YellowBangRecommendation > 0 && workFlow.WorkFlow != WorkFlowType.OSMigration) ? TRBase.ErrorColor : TRBase.OkColor,
                MissingIconVisibility = (stat.YellowBangRecommendation > 0 && workFlow.WorkFlow != WorkFlowType.OSMigration) ? Visibility.Visible : Visibility.Collapsed,

                OutOfDateLabel = workFlow.WorkFlow == WorkFlowType.OSMigration ? Resources.Strings.OPTIONAL : Resources.Strings.OUT_OF_DATE,
                OutOfDateRecommendationsCount = stat.OutOfDateRecommendation > 0 ? stat.OutOfDateRecommendation.ToString() : "0",
                OutOfDateSoftPaqsCount = stat.OutOfDateSoftPaq > 0 ? stat.OutOfDateSoftPaq.ToString() : "0",
                OutOfDateFontColor = (stat.OutOfDateRecommendation > 0 && workFlow.WorkFlow != WorkFlowType.OSMigration) ? (stat.OutOfDateCriticalRecommendation > 0 ? TRBase.ErrorColor : TRBase.FairStatusColor) : TRBase.OkColor,
                OutOfDateIconVisibility = (stat.OutOfDateRecommendation > 0 && stat.OutOfDateCriticalRecommendation < 1 && workFlow.WorkFlow != WorkFlowType.OSMigration) ? Visibility.Visible : Visibility.Collapsed,
                OutOfDateCriticalIconVisibility = (stat.OutOfDateCriticalRecommendation > 0 && workFlow.WorkFlow != WorkFlowType.OSMigration) ? Visibility.Visible : Visibility.Collapsed
            };

            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, summary.MissingLabel, ReportHTML.ItemColor(summary.MissingFontColor), summary.MissingRecommendationsCount);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, summary.OutOfDateLabel, ReportHTML.ItemColor(summary.OutOfDateFontColor), summary.OutOfDateRecommendationsCount);

            return summary;
        }

        #region Helper Methods
        private static int CompareClassGuid(string classGuidTarget, string classGuidBase)
        {
            // This is an ordinal comparison that ignores case. It returns 0 when the two are
            // equal.
            return String.Compare(classGuidTarget, classGuidBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Computes the base device ID based on the optional input parameters.  This function is also used by other towers
        /// to parse the RT device and compare for behavior.  Because this is base on the customer product which moves out of the factory
        /// TS_DEVCON, it gets the Device Manager's information as the base, then de-facto compare it to Cargo / TS_DEVCON's data.
        /// Therefore, it is important to hardwire the adjustment of the device ID by considering that some device ID can be base or target.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="ignoreRevision"></param>
        /// <param name="ignoreSubsysAndRevision"></param>
        /// <returns></returns>
        public static string GetBaseDeviceId(string deviceId, bool ignoreRevision = false, bool ignoreSubsysAndRevision = false, bool ignoreSubsysOnly = false, bool ignoreEnumerator = false)
        {
            // Must do a copy here so the device Id passed in the xml which is needed toward product assembly and cannot be modified.
            // Within this function, compare adjustment is made on the deviceId, but the string must still keep the original device ID for inserting into the table.
            // First "hardwire" adjustment in the code.  Then the application of device.dat to dynamically mask the adjustment if needed.
            var baseDeviceId = deviceId;
            var sizeDeviceIdStripped = false;

            int index;

            // To remove irrelevant device id present in "\" , target deviceID - PCI\VEN_8086&DEV_1690&SUBSYS_36C1103C&REV_10\3&11583659&0&A0
            // SuBSys will be ignored without changing the REV, base deviceID - PCI\VEN_8086&DEV_1690&SUBSYS_105136C1&REV_10\3&11583659&0&A0
            if (ignoreSubsysOnly)
            {
                index = baseDeviceId.LastIndexOf("&SUBSYS_", StringComparison.OrdinalIgnoreCase);
                if (index > 0)
                {
                    var nextIndex = baseDeviceId.IndexOf('&', index + 1);
                    if (nextIndex > 0)
                    {
                        baseDeviceId = baseDeviceId.Substring(0, index) + baseDeviceId.Substring(nextIndex);
                    }
                    else
                    {
                        baseDeviceId = baseDeviceId.Substring(0, index);
                    }
                }
            }

            // Everything from the last &SUBSYS_ onward is cut. This also drops &REV_ and the
            // instance suffix.
            if (ignoreSubsysAndRevision)
            {
                index = baseDeviceId.LastIndexOf("&SUBSYS_", StringComparison.OrdinalIgnoreCase);
                if (index > 0)
                {
                    baseDeviceId = baseDeviceId.Substring(0, index);
                    sizeDeviceIdStripped = true;
                }
            }
            else if (ignoreRevision)  // This DeviceId takes arrived from Gracelake product code
            {
                index = baseDeviceId.LastIndexOf("&REV_", StringComparison.OrdinalIgnoreCase);
                if (index > 0)
                {
                    // The Contains checks are case-sensitive. The cut keeps "MI_" plus two
                    // characters. For example, "USB\VID_1&PID_2&MI_00&REV_01" becomes
                    // "USB\VID_1&PID_2&MI_00".
                    if(baseDeviceId.Contains("USB") && baseDeviceId.Contains("MI_"))
                    {   // This is a USB Composite device, cut off everything past the MI_xx
                        baseDeviceId = baseDeviceId.Substring(0, baseDeviceId.IndexOf("MI_", StringComparison.OrdinalIgnoreCase) + 5);
                    }
                    else
                    {
                        baseDeviceId = baseDeviceId.Substring(0, index);
                    }
                    sizeDeviceIdStripped = true;
                }
            }

            // This step runs only if nothing was stripped above. A USB id with a third backslash
            // segment is cut to enumerator plus vid/pid. For example, "USB\VID_1060&PID_3030\5&1"
            // becomes "USB\VID_1060&PID_3030".
            if (sizeDeviceIdStripped == false)
            {
                // Check for USB device that has additional interfaces MI_xx
                // "usb\VID_1060&PID_3030&MI_02" offset to usb\VID_1060&PID_3030
                string[] str = baseDeviceId.Split('\\');
                if (str.Length > 2 && (str[0].ToLower().Contains("usb")) && ((str[1].ToLower().Contains("vid_")) && (str[1].ToLower().Contains("pid_"))))
                {
                    baseDeviceId = str[0] + "\\" + str[1];
                    sizeDeviceIdStripped = true;
                }
            }

            if (sizeDeviceIdStripped == false)
            {
                // The new device enumerator format for Device Manager is:
                //      PCI\VEN_8086&DEV_282A&SUBSYS_226A8086&REV_1A\4&CB57184&1&0010
                // Strip the enumerator _suffix_

                index = baseDeviceId.LastIndexOf("\\", StringComparison.Ordinal);
				string[] strArr = baseDeviceId.Split('\\');	// comparing length

				// catch another situation whereby the id is all numeric, and hence gets removed
				if (index >= 0 && baseDeviceId.Length > index + 1 && Char.IsDigit(baseDeviceId[index + 1]))
				{
                    // if the win11 unique devid from TS\Logic, the id was changed to "Swc" so not removing the id.
					if (strArr[0].ToLower() == "swc")
					{
						// For an SWC id, the value is reset to the original input. This also
						// undoes the SUBSYS-only cut made above.
						baseDeviceId = deviceId;
						sizeDeviceIdStripped = true;
					}
					else
					{
						string baseDeviceIdTemp = baseDeviceId.Substring(0, index);

						// Stop an infinite assignemt loop when baseDeviceId is just "ROOT\SYSTEM"
						if (String.Compare(baseDeviceIdTemp, "ROOT\\SYSTEM", StringComparison.OrdinalIgnoreCase) != 0)
							baseDeviceId = baseDeviceIdTemp;
					}
                }
            }

            // Remove the enumerator_prefix at the end
            if (ignoreEnumerator)
            {
                // This runs last, so the enumerator is removed after the suffix handling. For
                // example, "HDAUDIO\FUNC_01&VEN_1" becomes "FUNC_01&VEN_1".
                index = baseDeviceId.IndexOf('\\');
                if (index > 0)
                {
                    baseDeviceId = baseDeviceId.Substring(index + 1);
                }
            }

            return baseDeviceId;
        }

        public int CompareDeviceId(string deviceIdTarget, string deviceIdBase, bool useDeviceIdBaseAsIs = false, bool ignoreRevInstance = false,
            bool ignoreSubsysAndRevision = false, bool ignoreSubsysOnly = false, bool ignoreEnumerator = false)
        {
            // The enumerator is ignored automatically when the target and the base both begin with
            // prefixes from the same SameBusEnumerators group, such as HDAUDIO\ and INTELAUDIO\.
            if (!ignoreEnumerator)
            {
                // Check if both are listed in the same bus enumerator list - ignore if so
                ignoreEnumerator = SameBusEnumerators
                    .Select(sameEnumerator => (sameEnumerator, enumTarget: sameEnumerator
                        .Any(enumerator => deviceIdTarget.StartsWith(enumerator, StringComparison.CurrentCultureIgnoreCase))))
                    .Select(a => (a, enumBase: a.sameEnumerator
                        .Any(enumerator => deviceIdBase.StartsWith(enumerator, StringComparison.CurrentCultureIgnoreCase))))
                    .Where(a => a.a.enumTarget && a.enumBase)
                    .Any(a => a.a.enumTarget);
            }

            var baseDeviceIdTarget = GetBaseDeviceId(deviceIdTarget, ignoreRevInstance, ignoreSubsysAndRevision, ignoreSubsysOnly, ignoreEnumerator);
            // With useDeviceIdBaseAsIs, the base id keeps its REV and SUBSYS parts and only gets
            // suffix and enumerator normalisation. Loosening then applies to the target side only.
            var baseDeviceIdBase = useDeviceIdBaseAsIs
                ? GetBaseDeviceId(deviceIdBase, false, false, false, ignoreEnumerator)
                : GetBaseDeviceId(deviceIdBase, ignoreRevInstance, ignoreSubsysAndRevision, ignoreSubsysOnly, ignoreEnumerator);

            return string.Compare(baseDeviceIdTarget, baseDeviceIdBase, StringComparison.OrdinalIgnoreCase);
        }

        private void AddDeviceToResultTable(DataTable tableResult, DataView dv, int dvIndex, int resultType)
        {
            // filter entries we do not recommend
            {
                // The id is upper-cased so the upper-case ignore prefixes match.
                var devId = dv[dvIndex][COL_DEVICEID].ToString().Trim().ToUpper();
                if (DeviceIdsToIgnore.Any(ignore => devId.StartsWith(ignore)))
                    return;
            }

            // Conditional base entries, those with IfExistDeviceIds, are never reported as
            // base-only. They can only appear through a match.
            if (resultType == (int)CompareResultType.InBaseOnly)
            {
                // Do NOT add any item that is listed in the ifexistdeviceids column - these are conditional devices listed in the cmp file for this reason specifically
                string oDevId = dv.Table.Columns.Contains(COL_IFEXISTDEVICEIDS) && !(dv[dvIndex][COL_IFEXISTDEVICEIDS] is DBNull) ? dv[dvIndex][COL_IFEXISTDEVICEIDS].ToString() : null;
                if (!string.IsNullOrEmpty(oDevId))
                {
                    return;
                }
            }

            var row = NewRow(tableResult);
            row[COL_CLASS_GUID] = dv[dvIndex][COL_CLASS_GUID];
            row[COL_CLASS_NAME] = dv[dvIndex][COL_CLASS_NAME];
            row[COL_CLASS_DESC] = dv[dvIndex][COL_CLASS_DESC];
            row[COL_FRIENDLY_NAME] = dv[dvIndex][COL_FRIENDLY_NAME];
            row[COL_DEVICEID] = dv[dvIndex][COL_DEVICEID];
            row[COL_HARDWAREID] = dv[dvIndex][COL_HARDWAREID];
            row[COL_MANUFACTURER] = dv[dvIndex][COL_MANUFACTURER];
            row[COL_DRIVER_PROVIDER] = dv[dvIndex][COL_DRIVER_PROVIDER];
            row[COL_DRIVER_DATE] = dv[dvIndex][COL_DRIVER_DATE];
            row[COL_DRIVER_VERSION] = dv[dvIndex][COL_DRIVER_VERSION];

            if (resultType.Equals((int)CompareResultType.InTargetOnly))
            {
                row[COL_OFFLINE_TARGET] = 0;
                if (dv.Table.Columns.Contains(COL_OFFLINE))
                {
                    row[COL_OFFLINE_TARGET] = dv[dvIndex][COL_OFFLINE];
                }

                row[COL_MANUFACTURER_TARGET] = dv[dvIndex][COL_MANUFACTURER];
                row[COL_DRIVER_PROVIDER_TARGET] = dv[dvIndex][COL_DRIVER_PROVIDER];
                row[COL_DRIVER_DATE_TARGET] = dv[dvIndex][COL_DRIVER_DATE];
                row[COL_DRIVER_VERSION_TARGET] = dv[dvIndex][COL_DRIVER_VERSION];

                row[COL_OFFLINE_BASE] = 0;
                row[COL_MANUFACTURER_BASE] = row[COL_DRIVER_PROVIDER_BASE] = row[COL_DRIVER_DATE_BASE] = row[COL_DRIVER_VERSION_BASE] = string.Empty;
            }
            else
            {   // InBaseOnly
                row[COL_OFFLINE_BASE] = 0;
                if (dv.Table.Columns.Contains(COL_OFFLINE))
                {
                    row[COL_OFFLINE_BASE] = dv[dvIndex][COL_OFFLINE];
                }

                row[COL_MANUFACTURER_BASE] = dv[dvIndex][COL_MANUFACTURER];
                row[COL_DRIVER_PROVIDER_BASE] = dv[dvIndex][COL_DRIVER_PROVIDER];
                row[COL_DRIVER_DATE_BASE] = dv[dvIndex][COL_DRIVER_DATE];
                row[COL_DRIVER_VERSION_BASE] = dv[dvIndex][COL_DRIVER_VERSION];

                row[COL_OFFLINE_TARGET] = 0;
                row[COL_MANUFACTURER_TARGET] = row[COL_DRIVER_PROVIDER_TARGET] = row[COL_DRIVER_DATE_TARGET] = row[COL_DRIVER_VERSION_TARGET] = string.Empty;

                row["RecommendationComments"] = Resources.Strings.AVAILABLE;
                Solutions.SetSolutions(row, dv[dvIndex], out _);
            }

            row["CompareResultType"] = resultType;
            // SameManufacturer is not set here, so it stays at the column default.
            row[COL_SAME_DRIVER_PROVIDER] = row[COL_SAME_DRIVER_DATE] = row[COL_SAME_DRIVER_VERSION] = 0;

            // Substitute an unknown device title if the device has a virgin friendly name
            if (string.IsNullOrEmpty(row[COL_FRIENDLY_NAME].ToString()))
            {
                row[COL_FRIENDLY_NAME] = UNKNOWN_DEVICE;
            }

            // Add to the baseline result
            tableResult.Rows.Add(row);
        }

        /// <summary>
        /// Compares the target device with the matched base device and adds the result row to the results table
        /// </summary>
        /// <param name="dvTarget"></param>
        /// <param name="dvTargetIndex"></param>
        /// <param name="dvBase"></param>
        /// <param name="dvBaseIndex"></param>
        private void CompareAndAddDeviceToResultTable(DataView dvTarget, int dvTargetIndex, DataView dvBase, int dvBaseIndex)
        {
            var manufacturerTarget = dvTarget[dvTargetIndex][COL_MANUFACTURER].ToString();
            var driverProviderTarget = dvTarget[dvTargetIndex][COL_DRIVER_PROVIDER].ToString();
            var driverDateTarget = dvTarget[dvTargetIndex][COL_DRIVER_DATE].ToString();
            var driverVersionTarget = dvTarget[dvTargetIndex][COL_DRIVER_VERSION].ToString();

            var manufacturerBase = dvBase[dvBaseIndex][COL_MANUFACTURER].ToString();
            var driverProviderBase = dvBase[dvBaseIndex][COL_DRIVER_PROVIDER].ToString();
            var driverDateBase = dvBase[dvBaseIndex][COL_DRIVER_DATE].ToString();
            var driverVersionBase = dvBase[dvBaseIndex][COL_DRIVER_VERSION].ToString();

            var deviceId = dvTarget[dvTargetIndex][COL_DEVICEID].ToString();
            Logger.Default.Verbose("CompareAndAddDeviceToResultTable device ["+ deviceId + "]", false);

            // An AMD Pluton driver in the base is treated as equal to the Microsoft driver in the target
            if (!string.IsNullOrEmpty(driverProviderTarget) && !string.IsNullOrEmpty(driverProviderBase) &&
                driverProviderTarget == "Microsoft" && driverProviderBase == "AMD")
            {
                if (dvBase[dvBaseIndex][COL_FRIENDLY_NAME].ToString().Contains("Pluton", StringComparison.OrdinalIgnoreCase))
                {
                    driverProviderBase = driverProviderTarget;
                }
            }

            int manufacturerComparison = (string.Compare(manufacturerTarget, manufacturerBase, StringComparison.OrdinalIgnoreCase) == 0) ? SAME : DIFF;
            int driverProviderComparison = (string.Compare(driverProviderTarget, driverProviderBase, StringComparison.OrdinalIgnoreCase) == 0) ? SAME : DIFF;
            int driverDateComparison = TRSrv.CompareDate(driverDateTarget, driverDateBase);
            int driverVersionComparison = TRSrv.CompareVersion(driverVersionTarget, driverVersionBase, false);
            bool compareBothDriverDateExist = (!string.IsNullOrEmpty(driverDateTarget) && !string.IsNullOrEmpty(driverDateBase));
            bool targetMicrosoft = TRSrv.IsProviderMicrosoft(driverProviderTarget);
            bool baseMicrosoft = TRSrv.IsProviderMicrosoft(driverProviderBase);

            // Check whether the base is using the system driver or not
            int flags = 0;
            if (dvBase.Table.Columns.Contains(COL_FLAGS) && !(dvBase[dvBaseIndex][COL_FLAGS] is DBNull))
            {
                _ = int.TryParse(dvBase[dvBaseIndex][COL_FLAGS].ToString(), out flags);
            }

            // The Microsoft override applies only when both providers are present and differ in
            // exact text. For example, base "Microsoft" with target "Intel" forces a version
            // comparison of 1, and the reverse forces -1.
            if (!string.IsNullOrEmpty(driverProviderTarget) && !string.IsNullOrEmpty(driverProviderBase) &&
                driverProviderTarget != driverProviderBase)
            {
                //Two cases must be handled whereby a manufacturer is the provider - it is treated as a different 'driverVersionComparison'
                // I.E. it is formatted as such so it does not get overriden to a big number, nor is it fully ignored.  The important
                // aspect is that we still timestamp the device specifically as a device driver, in a different 'device driver' scheme not equal to numeric version
                if (baseMicrosoft && !targetMicrosoft)
                {
                    // If the base is from Microsoft, and the target is from a manufacturer, consider the target more equal than the base
                    driverVersionComparison = 1;
                }
                else if (!baseMicrosoft && targetMicrosoft)
                {
                    // If the base is from a manufacturer, and the target is from Microsoft, consider the target LESS than the base
                    driverVersionComparison = -1;
                }
            }

            int compareResultType = (int)CompareResultType.BothDiff;
            if (manufacturerComparison.Equals(SAME) && driverProviderComparison.Equals(SAME) && driverDateComparison == 0 && driverVersionComparison == 0)
            {
                compareResultType = (int)CompareResultType.BothSame;
            }

            // Set results
            DataRow row = NewRow(DT);
            // The solutions are attached before the row is filled in. criticalRelease feeds the
            // out-of-date decision below.
            Solutions.SetSolutions(row, dvBase[dvBaseIndex], out bool criticalRelease);

            row[COL_CLASS_GUID] = dvTarget[dvTargetIndex][COL_CLASS_GUID];
            // For Drivers w/o DeviceIDs - use the Base (Reference), otherwise use Target values
            bool isClassGuidMissing = row[COL_CLASS_GUID].ToString() == CLASS_GUID_NO_DRIVER;
            row[COL_CLASS_NAME] = isClassGuidMissing ? dvBase[dvBaseIndex][COL_CLASS_NAME] : dvTarget[dvTargetIndex][COL_CLASS_NAME];
            row[COL_CLASS_DESC] = isClassGuidMissing ? dvBase[dvBaseIndex][COL_CLASS_DESC] : dvTarget[dvTargetIndex][COL_CLASS_DESC];


            var baseName = dvBase[dvBaseIndex][COL_FRIENDLY_NAME].ToString();
            var targetName = dvTarget[dvTargetIndex][COL_FRIENDLY_NAME].ToString();

            if (string.IsNullOrEmpty(baseName) && !string.IsNullOrEmpty(targetName))
                baseName = targetName;

            row[COL_FRIENDLY_NAME] = isClassGuidMissing ? baseName : dvTarget[dvTargetIndex][COL_FRIENDLY_NAME];
            row[COL_DEVICEID] = dvTarget[dvTargetIndex][COL_DEVICEID];
            row[COL_HARDWAREID] = dvTarget[dvTargetIndex][COL_HARDWAREID];

            row[COL_OFFLINE_TARGET] = 0;
            if (dvTarget.Table.Columns.Contains(COL_OFFLINE))
            {
                row[COL_OFFLINE_TARGET] = dvTarget[dvTargetIndex][COL_OFFLINE];
            }
            row[COL_MANUFACTURER_TARGET] = manufacturerTarget;
            row[COL_DRIVER_PROVIDER_TARGET] = driverProviderTarget;
            row[COL_DRIVER_DATE_TARGET] = driverDateTarget;
            row[COL_DRIVER_VERSION_TARGET] = driverVersionTarget;

            row[COL_OFFLINE_BASE] = 0;
            if (dvBase.Table.Columns.Contains(COL_OFFLINE))
            {
                row[COL_OFFLINE_BASE] = dvBase[dvBaseIndex][COL_OFFLINE];
            }
            row[COL_MANUFACTURER_BASE] = manufacturerBase;
            row[COL_DRIVER_PROVIDER_BASE] = driverProviderBase;
            row[COL_DRIVER_DATE_BASE] = driverDateBase;
            row[COL_DRIVER_VERSION_BASE] = driverVersionBase;

            // manufacturerComparison and providerComparison use SAME = 1. Date and version use 0
            // for equal. Each test below follows its own convention.
            row[COL_MANUFACTURER] = (manufacturerComparison == SAME) ? manufacturerTarget : CompareResult.JoinTargetAndReference(manufacturerTarget, manufacturerBase);
            row[COL_DRIVER_PROVIDER] = (driverProviderComparison == SAME) ? driverProviderTarget : CompareResult.JoinTargetAndReference(driverProviderTarget, driverProviderBase);
            row[COL_DRIVER_DATE] = (driverDateComparison == 0) ? driverDateTarget : CompareResult.JoinTargetAndReference(driverDateTarget, driverDateBase);
            row[COL_DRIVER_VERSION] = (driverVersionComparison == 0) ? driverVersionTarget : CompareResult.JoinTargetAndReference(driverVersionTarget, driverVersionBase);
            row["CompareResultType"] = compareResultType;
            // The date decides when both dates exist and differ. Otherwise the version decides.
            // For example, a target dated 2021 against a base dated 2022 gives -1, out of date,
            // whatever the versions are.
            int drivercompresult = compareBothDriverDateExist && driverDateComparison != 0 ? driverDateComparison : driverVersionComparison;

            // target < (oem or win7) base value unless result both same because 
            // target driverdate version == base driverdate/version or target != MS provider and base == MS provider because base == MS is only used when target != 
            if (drivercompresult < 0 || (targetMicrosoft && !baseMicrosoft))
            {
                RecommendationRowMethods.RecommendationOutOfDate(row, criticalRelease, null);
                if (string.IsNullOrEmpty(driverVersionTarget))
                {
                    // has to be at least one inline item if the 'driver versioon' portion of the cell UI is empty otherwise the cell is not rendered
                    row[COL_DRIVER_VERSION_TARGET] = Resources.Strings.NOT_AVAILABLE;
                    row["RecommendationComments"] = Resources.Strings.MANUAL_CHECK_REQUIRED;
                    Logger.Default.Verbose("Device " + deviceId + " target does not have a device driver version", false);
                }
                if (baseMicrosoft)
                {
                    TRBase.ReplaceBaseVersionWithTarget(row, COL_DRIVER_VERSION_BASE, COL_DRIVER_VERSION_TARGET, COL_DRIVER_VERSION);
                    Logger.Default.Verbose("Device " + deviceId + " CompareResult not actionable. Exclude from recommendations. Base driver is MS or inbox", false);
                }
                else if (targetMicrosoft)
                {
                    RecommendationRowMethods.RecommendationOutOfDate(row, criticalRelease, Resources.Strings.INBOX_DRIVER_FOUND_VENDOR_RECOMMENDED);
                    Logger.Default.Verbose("Device " + deviceId + " CompareResult critical; MS target is an inbox driver. Recommend using non-MS base", false);
                }
            }
            // Base driver provider equal to target driver provider and driver version and date are same, i.e. MS target and MS base driver.
            else if (drivercompresult == 0)
            {
                row["CompareResultType"] = (int)CompareResultType.BothSame;
                row["RecommendationComments"] = Resources.Strings.INSTALLED;
                Logger.Default.Verbose("Device " + deviceId + " CompareResult BothSame because DriverDate or Version are same", false);
            }
            else
            {
                row["CompareResultType"] = (int)CompareResultType.BothDiff;
                Logger.Default.Verbose("Device " + deviceId + " CompareResult BothDiff but not recommended for update because either" +
                    " the dates exist but the target is greater than the base" +
                    " or the date doesn't exist for both and the target version is greater than the base", false);
            }
            row[COL_SAME_MANUFACTURER] = manufacturerComparison;
            row[COL_SAME_DRIVER_PROVIDER] = driverProviderComparison;
            row[COL_SAME_DRIVER_DATE] = driverDateComparison;
            row[COL_SAME_DRIVER_VERSION] = driverVersionComparison;

            // If NOT installed, mark as Base; but limit to cases when NO target driver date is set; this now accounts for MIABase
            // Otherwise if the driver was found, but dated
            string classGuid = row[COL_CLASS_GUID].ToString();
            string devId = row[COL_DEVICEID].ToString();

            // Substitute an unknown device title if the device has a virgin friendly name
            if (string.IsNullOrEmpty(row[COL_FRIENDLY_NAME].ToString()))
            {
                row[COL_FRIENDLY_NAME] = UNKNOWN_DEVICE;
            }

            // A driverless target with no date becomes a critical missing row. That branch
            // bypasses the ignore-prefix check in the else-if.
            if (!IsDriverInstalled(classGuid, devId) && string.IsNullOrEmpty(driverDateTarget))
            {
                row["CompareResultType"] = (int)CompareResultType.Missing;
                row["Recommendation"] = (int)RecommendationType.AddCriticalRecommended;
                row["RecommendationComments"] = Resources.Strings.HP_INSTALL_CRITICAL;
                Logger.Default.Verbose("Device " + deviceId + " Target has no driver and driverDateTarget is null; mark as critical recommendation", false);
            }
            // Do not add~Base~ these devices while enumerating
            else if (DeviceIdsToIgnore.Any(ignore => devId.ToUpper().StartsWith(ignore)))
            {
                Logger.Default.Verbose("Device " + deviceId + " ignored", false);
                return;
            }

            // If the device is an offline device and the same id is already in the results table, ignore it
            // i.e. if the offline device such as MCU is already found in the compare.xml, don't add the duplicate from the base
            // because in the [Target] column will be duplicates
            if (!(row[COL_OFFLINE_TARGET] is DBNull) && ((int)row[COL_OFFLINE_TARGET] != 0) &&
                FindDevice(DT.DefaultView, null, null, row[COL_DEVICEID].ToString(), null, out var foundAt, true, false, false, false, null, false, true))
            {
                Logger.Default.Verbose("Device " + deviceId + " Ignore offline device when the same id is already in the results table", false);
                return;
            }
            // If the flag of the device is bit #0 = 1 (system driver will be used on Windows 10), do not recommend
            if (flags == TRDevices.FlagsUsesSystemDrivers && IsDriverInstalled(classGuid, devId))
            {
                Logger.Default.Verbose("Device " + deviceId + " Do not recommend update because base uses system driver and target has an installed driver", false);
                return;
            }

            // This fallback is never reached while the empty-name substitution above runs first.
            // The name is already UNKNOWN_DEVICE here.
            if (row[COL_FRIENDLY_NAME].ToString().IsNullOrEmpty())
            {
                // default to a 'friendly name' referenced out of the solution on the off chance one can be found
                var solution = Solutions.GetSolution(row);
                if (string.IsNullOrEmpty(solution?.Info?.Name) == false)
                {
                    row[COL_FRIENDLY_NAME] = solution.Info.Name;
                }
            }

            DT.Rows.Add(row);
        }


        /// <summary>
        /// Removing the offline devices(0442 AMD PCI Bridge from problematic device list) from the results if the device Id of the recommended solution is 
        /// same as the offline device Id.In actual scenario when the mentioned device is not recognized, HPA will prompt the end user to download Pluton AMD RAP driver 
        /// in which recognizes the device and will update images against AMD PCI Bridge device also. In the field if the product is already updated with required RAP driver images
        /// HPA prompts installation of the pluton AMD RAP driver which is already in update images that will update this 0442 AMD PCI Bridge device. 
        /// So recommendation of this offline device is not required.
        /// </summary>
        /// <param name="tableResult"></param>
        private void RemoveOfflineRecommendationsForInstalledSolutions(DataTable tableResult)
        {
            var installedSolutions = new List<SolutionSoftpaq>();
            foreach (DataRow row in tableResult.Rows)
            {
                // Two passes are needed. All installed solutions must be known before offline rows
                // are checked against them.
                if ((CompareResultType)row["CompareResultType"] == CompareResultType.BothSame
                    && !(row["Solutions"] is DBNull))
                {
                    //solutions installed 
                    var solutions = (List<IXVEVO.ImageAssistant.ImagePal.ViewModels.SolutionSoftpaq>)row["Solutions"];
                    if (solutions != null)
                        installedSolutions.AddRange(solutions);
                }
            }
            foreach (DataRow row in tableResult.Rows)
            {
                if (!(row["Solutions"] is DBNull)
                    && !(row[COL_OFFLINE_TARGET] is DBNull)
                    && (int)row[COL_OFFLINE_TARGET] != 0)
                {
                    // recheck the solutions in both same to remove the dependent offline devices
                    var solutions = (List<SolutionSoftpaq>)row["Solutions"];
                    if (solutions != null)
                    {
                        foreach (var sol in solutions)
                        {
                            // Ids are compared with ==, which is case-sensitive here.
                            if (installedSolutions.Exists(s => sol.Info.Id == s.Info.Id))
                            {
                                row["CompareResultType"] = (int)CompareResultType.BothDiff;
                                row["Recommendation"] = RecommendationType.None;
                                row["RecommendationComments"] = Resources.Strings.INSTALLED;
                                row["RecommendationsTooltip"] = string.Empty;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private bool DeviceRequireInfInstallFromKb(string deviceId, List<SolutionSoftpaq> solutions)
        {
              
            // The inf-required KB list is built once and kept for the life of this instance. KB
            // changes made later are not seen.
            if (_devicesInfRequiredFromKb == null) 
            {
                KnowledgeBase.KBDriver[] kBs = KnowledgeBase.Items.Drivers;
                var kbs = new List<KnowledgeBase.KBDriver>();
                // An empty KB leaves the cache null, so every call scans the KB again.
                if (kBs.Length == 0)
                    return false;

                foreach (KnowledgeBase.KBDriver kb in kBs)
                {
                    if (string.IsNullOrEmpty(kb.DeviceId) == false && kb.Softpaq != null && string.IsNullOrEmpty(kb.Softpaq.Id) == false)
                    {
                        if (kb.Mode == KnowledgeBase.KBDriverModes.InfRequired)
                        {
                            kbs.Add(kb);
                        }
                    }
                }
                _devicesInfRequiredFromKb = kbs.ToArray();
            }

            // search in kb for devicesid
            // set the corresponding solution as hasInfFlag
            // show prompt for inf install (hpsamia popup alert and inf banner)

            bool isFound = false;
            if (solutions != null)
            {
                foreach (var kb in _devicesInfRequiredFromKb)
                {
                    // search devices id in kb set a flag
                    if (deviceId.StartsWith(kb.DeviceId, StringComparison.OrdinalIgnoreCase))
                    {
                        SolutionSoftpaq pSol = solutions.Find(p => string.Compare(p.Info.Id, kb.Softpaq.Id, StringComparison.OrdinalIgnoreCase) == 0);
                        if (pSol != null)
                        {
                            isFound = true;
                            pSol.InfInstallRequired = true;
                            Logger.Default.Verbose(kb.Softpaq.Id + " inf install required");
                            break;
                        }
                    }
                }
            }

            return isFound;
        }

        private bool IgnoreDeviceFromKb(string classGuid, string deviceId, bool offlineDevice, List<SolutionSoftpaq> solutions)
        {
            // Verifies whether KnowledgeBase has an Ignore tag for the item.  If so, this function returns true.
            // Ignore tags in the KB are simple and do not have If statements.
            // Any filtering is handled inside the KnowledgeBase class

            _devicesToIgnoreFromKb = null;
            var ignoreExcept = false;

            if (_devicesToIgnoreFromKb == null)
            {
                KnowledgeBase.KBDriver[] kBs = KnowledgeBase.Items.Drivers;
                var kbs = new List<KnowledgeBase.KBDriver>();
                if (kBs.Length == 0)
                    return false;

                foreach (KnowledgeBase.KBDriver kb in kBs)
                {
                    if (string.IsNullOrEmpty(kb.DeviceId) == false || string.IsNullOrEmpty(kb.ClassGuid) == false || kb.Softpaq != null)
                    {
                        if ((kb.Mode == KnowledgeBase.KBDriverModes.Ignore) || (kb.Mode == KnowledgeBase.KBDriverModes.IgnoreExcept))
                        {
                            kbs.Add(kb);
                        }
                    }
                }
                _devicesToIgnoreFromKb = kbs.ToArray();
            }

            bool isFound = false; 
            ignoreExcept = false;
            foreach (KnowledgeBase.KBDriver kb in _devicesToIgnoreFromKb)
            {
                bool ignoreMatched = false;
                ignoreExcept = false;

                // WN10 target with MS Pluton Driver is installed will no longer 
                // show out of date security driver as critical
                // Reference : User input turning Target PC offline fixes the Critical Pluton alert, but need some other fix for field use.
                if (kb.Offline != offlineDevice) continue;

                if ((kb.Mode == KnowledgeBase.KBDriverModes.Ignore) || (kb.Mode == KnowledgeBase.KBDriverModes.IgnoreExcept))
                {
                    bool criterionMatched = false;
                    // Within one entry, each non-empty criterion (class GUID, then device prefix,
                    // then SoftPaq) must match, or the entry is skipped. Together they act as AND.
                    if (String.IsNullOrEmpty(kb.ClassGuid) == false)
                    {
                        criterionMatched = (TRDevices.CompareClassGuid(classGuid, kb.ClassGuid) == 0);
                        if (kb.Mode == KnowledgeBase.KBDriverModes.Ignore)
                            ignoreMatched = criterionMatched;
                        else if (kb.Mode == KnowledgeBase.KBDriverModes.IgnoreExcept)
                            ignoreExcept = criterionMatched;

                        if (ignoreMatched == false && ignoreExcept == false)
                            continue;

                    }
                    if (String.IsNullOrEmpty(kb.DeviceId) == false)
                    {
                        criterionMatched = deviceId.StartsWith(kb.DeviceId, StringComparison.OrdinalIgnoreCase);
                        if (kb.Mode == KnowledgeBase.KBDriverModes.Ignore)
                            ignoreMatched = criterionMatched;
                        else if (kb.Mode == KnowledgeBase.KBDriverModes.IgnoreExcept)
                            ignoreExcept = criterionMatched;

                        if (ignoreMatched == false && ignoreExcept == false)
                            continue;

                    }
                    if (kb.Softpaq != null && string.IsNullOrEmpty(kb.Softpaq.Id) == false)
                    {
                        criterionMatched = (solutions?.Find(p => string.Compare(p.Info.Id, kb.Softpaq.Id, StringComparison.OrdinalIgnoreCase) == 0) != null);
                        if (kb.Mode == KnowledgeBase.KBDriverModes.Ignore)
                            ignoreMatched = criterionMatched;
                        else if (kb.Mode == KnowledgeBase.KBDriverModes.IgnoreExcept)
                            ignoreExcept = criterionMatched;

                        if (ignoreMatched == false && ignoreExcept == false)
                            continue;

                    }
                    if (ignoreMatched)
                    {
                        isFound = true;
                        Logger.Default.Verbose($"KB {kb.Mode.ToString()} device {kb.DeviceId} in Softpaq {kb.Softpaq?.Id}");
                    }

                    // The first IgnoreExcept match stops the scan, and the device is kept. An
                    // IgnoreExcept that matches after an Ignore still cancels the ignore.
                    if (ignoreExcept == true)
                        break;
                }
            }

            return isFound && !ignoreExcept;
        }

        private DataTable CreateResultsTable()
        {
            DataColumn[] cols = new DataColumn[] {
                new DataColumn(COL_CLASS_GUID, typeof(string)),
                new DataColumn(COL_CLASS_NAME, typeof(string)),
                new DataColumn(COL_CLASS_DESC, typeof(string)),
                new DataColumn(COL_FRIENDLY_NAME, typeof(string)),
                new DataColumn(COL_DEVICEID, typeof(string)),
                new DataColumn(COL_HARDWAREID, typeof(string)),
                new DataColumn(COL_MANUFACTURER, typeof(string)),
                new DataColumn(COL_DRIVER_PROVIDER, typeof(string)),
                new DataColumn(COL_DRIVER_DATE, typeof(string)),
                new DataColumn(COL_DRIVER_VERSION, typeof(string)),

				new DataColumn(COL_OFFLINE_TARGET, typeof(int)),

                new DataColumn(COL_MANUFACTURER_TARGET, typeof(string)),
                new DataColumn(COL_DRIVER_PROVIDER_TARGET, typeof(string)),
                new DataColumn(COL_DRIVER_DATE_TARGET, typeof(string)),
                new DataColumn(COL_DRIVER_VERSION_TARGET, typeof(string)),

                new DataColumn(COL_OFFLINE_BASE, typeof(int)),
                new DataColumn(COL_MANUFACTURER_BASE, typeof(string)),
                new DataColumn(COL_DRIVER_PROVIDER_BASE, typeof(string)),
                new DataColumn(COL_DRIVER_DATE_BASE, typeof(string)),
                new DataColumn(COL_DRIVER_VERSION_BASE, typeof(string)),

                new DataColumn(COL_SAME_MANUFACTURER, typeof(int)),
                new DataColumn(COL_SAME_DRIVER_PROVIDER, typeof(int)),
                new DataColumn(COL_SAME_DRIVER_DATE, typeof(int)),
                new DataColumn(COL_SAME_DRIVER_VERSION, typeof(int)),
            };
            // The two true flags are passed to the base helper, which adds the shared
            // recommendation and solution columns.
            return CreateResultsTable(cols, true, true);
        }

        public Statistic GetStatistics(IWorkflowCtrl workFlow, bool showUnactionableItems)
        {
            Statistic stat = new Statistic();
            DataRow[] rows;

            // If the mode is AnalyzeImage and the ShowUnActionableItems flag is false, use the same logic as Summary display instead so the numbers match the summary
            if (workFlow.WorkFlow == WorkFlowType.AnalyzeImage && showUnactionableItems == false)
            {
                // ExecuteStatistics
                var currentResultsFilteredDistinctRows = DT.AsEnumerable().Where(row => row.Field<int>("CompareResultType") == (int)CompareResultType.OutOfDate)
                    .Distinct(new TRDeviceRowComparer());

                stat.OutOfDateRecommendation = GetCount(currentResultsFilteredDistinctRows, workFlow, Parameter.OutOfDateDrivers, TRSrv.ReferenceGeneralInfo.FromHP);

                stat.OutOfDateSoftPaq = GetCount(currentResultsFilteredDistinctRows, workFlow, Parameter.OutOfDateDrivers, TRSrv.ReferenceGeneralInfo.FromHP, false);

                var criticalOutOfDateRows = DT.AsEnumerable().Where(row => row.Field<int>("Recommendation") == (int)RecommendationType.OutOfDateCriticalRecommended)
                    .Distinct(new TRDeviceRowComparer());

                stat.OutOfDateCriticalRecommendation = GetCount(criticalOutOfDateRows, workFlow, Parameter.CriticalOutOfDateDrivers, TRSrv.ReferenceGeneralInfo.FromHP);
                stat.OutOfDateCriticalSoftPaq = GetCount(criticalOutOfDateRows, workFlow, Parameter.CriticalOutOfDateDrivers, TRSrv.ReferenceGeneralInfo.FromHP, false);

                // Add out-of-date Critical counts to combined out-of-date count
                stat.OutOfDateRecommendation += stat.OutOfDateCriticalRecommendation;
                stat.OutOfDateSoftPaq += stat.OutOfDateCriticalSoftPaq;


                var yellowBangResults = DT.AsEnumerable().Where(row => row.Field<int>("CompareResultType") == (int)CompareResultType.Missing)
                    .Distinct(new TRDeviceRowComparer());

                stat.YellowBangRecommendation = GetCount(yellowBangResults, workFlow, Parameter.MissingDrivers, TRSrv.ReferenceGeneralInfo.FromHP);
                stat.YellowBangSoftPaq = GetCount(yellowBangResults, workFlow, Parameter.MissingDrivers, TRSrv.ReferenceGeneralInfo.FromHP, false);
            }
            else
            {
                // Out-of-date Count: "CompareResultType = {0}"
                rows = DT.Select("CompareResultType = " + ((int)CompareResultType.OutOfDate).ToString());
                stat.OutOfDateRecommendation = rows.Length;
                stat.OutOfDateSoftPaq = GetSoftPaqCount(rows);

                // Out-of-Date Critical: "Recommendation = {0}"
                rows = DT.Select("Recommendation = " + ((int)RecommendationType.OutOfDateCriticalRecommended).ToString());
                stat.OutOfDateCriticalRecommendation = rows.Length;
                stat.OutOfDateCriticalSoftPaq = GetSoftPaqCount(rows);

                // Missing: "CompareResultType = {0}"
                rows = DT.Select("CompareResultType = " + ((int)CompareResultType.Missing).ToString());
                stat.YellowBangRecommendation = rows.Length;
                stat.YellowBangSoftPaq = GetSoftPaqCount(rows);
            }


            // only evaluate on add or critical
            if (stat.YellowBangRecommendation > 0 || stat.OutOfDateCriticalRecommendation > 0)
            {
                OverallResult = CompareOverallResultTypeMethods.Error(OverallResult);
            }
            else if (stat.OutOfDateRecommendation > 0)
            {
                OverallResult = CompareOverallResultTypeMethods.Warning(OverallResult);
            }

            return stat;
        }

        private static bool IsDriverInstalled(string classGuid, string deviceId)
        {
            // The HTREE and BTHENUM checks are case-sensitive. Such devices count as installed
            // even without a class GUID.
            return classGuid != CLASS_GUID_NO_DRIVER || deviceId.Contains("HTREE\\") || deviceId.Contains("BTHENUM\\");
        }
        #endregion Helper Methods

        #region Initializations
        private static DataView GetDataView(DataSet ds, string sort = DEFAULT_DATA_SORT)
        {
            DataView dv = null;
            if (ds != null && ds.Tables.Count > 0 && ds.Tables.Contains(COL_DEVICE))
            {
                DataTable table = ds.Tables[COL_DEVICE];
                const string rowFilter = "";

                // Assert the existence of the fields in the config file before we call GetDataView 
                // This restriction was choosen to preserve default comparison results for applications' 
                // written against earlier versions of the config file and GetDataView call.
                bool valid = false;

                // All ten columns are required. If any is missing, the view is null and the file
                // is treated as having no devices.
                if (table.Columns.Contains(COL_CLASS_GUID) &&
                    table.Columns.Contains(COL_CLASS_NAME) &&
                    table.Columns.Contains(COL_CLASS_DESC) &&
                    table.Columns.Contains(COL_FRIENDLY_NAME) &&
                    table.Columns.Contains(COL_DEVICEID) &&
                    table.Columns.Contains(COL_HARDWAREID) &&
                    table.Columns.Contains(COL_MANUFACTURER) &&
                    table.Columns.Contains(COL_DRIVER_PROVIDER) &&
                    table.Columns.Contains(COL_DRIVER_DATE) &&
                    table.Columns.Contains(COL_DRIVER_VERSION))
                {
                    valid = true;
                }

                if (valid)
                {
                    dv = new DataView(table, rowFilter, sort, DataViewRowState.CurrentRows);
                }
            }
            return dv;
        }


        /// <summary>
        /// returns whether a reference device is present in a target
        /// note driver version is optional
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="classGuid"></param>
        /// <param name="manufacturer"></param>
        /// <param name="driverVersion"></param>
        /// <param name="targetOnly"></param>
        /// <returns></returns>
        public KnowledgeBase.ComparisonOp Find(string deviceId, string classGuid, string manufacturer, string driverVersion, bool targetOnly)
        {
            var found = KnowledgeBase.ComparisonOp.Undefined;

            if (!String.IsNullOrEmpty(deviceId) && !String.IsNullOrEmpty(classGuid))
            {
                // Once the inputs are valid, the result starts as NotExist. The first row that
                // matches decides the version relation.
                found = KnowledgeBase.ComparisonOp.NotExist;

                foreach (DataRow row in DT.Select("ClassGuid= '" + TRSrv.EscSqlValue(classGuid) + "'"))
                {
                    if (targetOnly && !CompareResultTypeMethods.InTarget((CompareResultType)row["CompareResultType"]))
                    {
                        continue;
                    }
                    // Matching is a substring match on the device id, which ignores case. The
                    // manufacturer must match exactly, apart from case.
                    if (row[COL_DEVICEID].ToString().Contains(deviceId, StringComparison.OrdinalIgnoreCase) &&
                        (String.IsNullOrEmpty(manufacturer) || String.Compare(row[COL_MANUFACTURER_TARGET].ToString(), manufacturer, StringComparison.OrdinalIgnoreCase) == 0)) 
                    {
                        found = KnowledgeBase.ComparisonOp.Exist;
                        if (String.IsNullOrEmpty(driverVersion))
                        {
                            break;
                        }
                        var rc = TRSrv.CompareVersion(row[COL_DRIVER_VERSION_TARGET].ToString(), driverVersion, false);
                        if (0 == rc)
                        {
                            found = KnowledgeBase.ComparisonOp.EqualTo;
                            break;
                        }
                        else if (0 > rc)
                        {
                            found = KnowledgeBase.ComparisonOp.LessThan;
                            break;
                        }
                        else if (0 < rc)
                        {
                            found = KnowledgeBase.ComparisonOp.GreaterThan;
                            break;
                        }
                    }
                }
            }
            return found;
        }

        public KnowledgeBase.ComparisonOp FindContain(string deviceId, string classGuid, string manufacturer, string driverVersion, bool targetOnly)
        {
            var found = KnowledgeBase.ComparisonOp.Undefined;

            if (!String.IsNullOrEmpty(classGuid))
            {
                found = KnowledgeBase.ComparisonOp.NotExist;

                foreach (DataRow row in DT.Select("ClassGuid= '" + TRSrv.EscSqlValue(classGuid) + "'"))
                {
                    if (targetOnly && !CompareResultTypeMethods.InTarget((CompareResultType)row["CompareResultType"]))
                    {
                        continue;
                    }
                    if ((String.IsNullOrEmpty(deviceId) || row[COL_DEVICEID].ToString().IndexOf(deviceId, StringComparison.OrdinalIgnoreCase) >= 0) &&
                        (String.IsNullOrEmpty(manufacturer) || row[COL_MANUFACTURER_TARGET].ToString().IndexOf(manufacturer, StringComparison.OrdinalIgnoreCase) >= 0)) 
                    {
                        found = KnowledgeBase.ComparisonOp.Exist;

                        if ((String.IsNullOrEmpty(driverVersion) || row[COL_DRIVER_VERSION_TARGET].ToString().IndexOf(driverVersion, StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            break;
                        }

                        // A device that matches but whose version text does not contain
                        // driverVersion gives NotExist. The scan stops there, and later rows are
                        // not checked.
                        found = KnowledgeBase.ComparisonOp.NotExist;
                        break;
                    }
                }
            }
            return found;
        }

        public KnowledgeBase.ComparisonOp FindStartWith(string deviceId, string classGuid, string manufacturer, string driverVersion, bool targetOnly)
        {
            var found = KnowledgeBase.ComparisonOp.Undefined;

            if (!String.IsNullOrEmpty(classGuid))
            {
                found = KnowledgeBase.ComparisonOp.NotExist;

                foreach (DataRow row in DT.Select("ClassGuid= '" + TRSrv.EscSqlValue(classGuid) + "'"))
                {
                    if (targetOnly && !CompareResultTypeMethods.InTarget((CompareResultType)row["CompareResultType"]))
                    {
                        continue;
                    }
                    if ((String.IsNullOrEmpty(deviceId) || row[COL_DEVICEID].ToString().StartsWith(deviceId, StringComparison.OrdinalIgnoreCase)) &&
                        (String.IsNullOrEmpty(manufacturer) || row[COL_MANUFACTURER_TARGET].ToString().StartsWith(manufacturer, StringComparison.OrdinalIgnoreCase)))
                    {
                        found = KnowledgeBase.ComparisonOp.Exist;
                        if (String.IsNullOrEmpty(driverVersion) ||
                            row[COL_DRIVER_VERSION_TARGET].ToString().StartsWith(driverVersion, StringComparison.OrdinalIgnoreCase))
                        {
                            break;
                        }

                        found = KnowledgeBase.ComparisonOp.NotExist;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Adds extension driver recommendations for a specific DeviceId matched in target.
        /// Ensures the Extension device has the same DeviceId as the matched device, then checks if driver is missing or outdated.
        /// Called immediately after matching a device ID in Compare().
        /// </summary>
        /// <param name="dvTarget">Target device data for version comparison</param>
        /// <param name="dvTargetIndex">Index in dvTarget of the matched device</param>
        /// <param name="dvReference">Reference device data</param>
        /// <param name="dvReferenceIndex">Index in dvReference of the matched device being processed for extensions</param>
        private void AddExtensionDriverRecommendationsForDeviceId(
            DataView dvTarget,
            int dvTargetIndex,
            DataView dvReference,
            int dvReferenceIndex)
        {
            var targetDeviceId = dvTarget[dvTargetIndex][COL_DEVICEID] as string ?? string.Empty;
            var targetClassGuid = dvTarget[dvTargetIndex][COL_CLASS_GUID] as string ?? string.Empty;
            DeviceIdentifier targetParsedId = null;

            bool canParse = true;
            try
            {
                // A parse failure makes every comparison below fall back to CompareDeviceId
                // strings.
                targetParsedId = new DeviceIdentifier(targetDeviceId);
            }
            catch (Exception)
            {
                canParse = false;
            }

            // Use cached extension drivers instead of redundant Select()
            if (extensionDriverCache == null || extensionDriverCache.Count == 0)
                return;

            var targetRowView = dvTarget[dvTargetIndex];
            var targetManufacturer = targetRowView[COL_MANUFACTURER].ToString();
            var targetDriverProvider = targetRowView[COL_DRIVER_PROVIDER].ToString();
            var targetDriverDate = targetRowView[COL_DRIVER_DATE].ToString();
            var targetDriverVersion = targetRowView[COL_DRIVER_VERSION].ToString();
            var resolvedTargetDeviceId = dvTarget[dvTargetIndex][COL_DEVICEID].ToString();

            foreach (var cached in extensionDriverCache)
            {
                var extRow = cached.row;
                var extParsedId = cached.parsedDeviceId;
                {
                    var extDeviceId = extRow[COL_DEVICEID] as string ?? string.Empty;
                    var extClassGuid = extRow[COL_CLASS_GUID] as string ?? string.Empty;

                    
                    bool sameId = false;
                    // The parsed comparison is used only when both ids parsed.
                    if (canParse && extParsedId != null)
                    {
                        sameId = extParsedId == targetParsedId;
                    }
                    else
                    {
                        sameId = CompareDeviceId(extDeviceId, targetDeviceId, true) == 0;
                    }

                    if (!sameId)
                        continue;

                    if (string.IsNullOrEmpty(targetClassGuid) ||
                        targetClassGuid.Equals(CLASS_GUID_NO_DRIVER, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // An extension row in the same class as the target is skipped. Only drivers
                    // from other classes are added as extensions.
                    if (string.Equals(targetClassGuid, extClassGuid, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // The key set stops the same extension from being added twice when several
                    // target devices match it.
                    if (IsExtensionAlreadyRecommended(extDeviceId, extClassGuid))
                        continue;

                    var extManufacturer = extRow[COL_MANUFACTURER].ToString();
                    var extDriverProvider = extRow[COL_DRIVER_PROVIDER].ToString();
                    var extDriverDate = extRow[COL_DRIVER_DATE].ToString();
                    var extDriverVersion = extRow[COL_DRIVER_VERSION].ToString();

                    int manufacturerComparison =
                        (string.Compare(targetManufacturer, extManufacturer, StringComparison.OrdinalIgnoreCase) == 0)
                            ? SAME
                            : DIFF;
                    int driverProviderComparison =
                        (string.Compare(targetDriverProvider, extDriverProvider, StringComparison.OrdinalIgnoreCase) == 0)
                            ? SAME
                            : DIFF;
                    int driverDateComparison = TRSrv.CompareDate(targetDriverDate, extDriverDate);
                    int driverVersionComparison = TRSrv.CompareVersion(targetDriverVersion, extDriverVersion, false);
                    bool compareBothDriverDateExist = (!string.IsNullOrEmpty(targetDriverDate) &&
                                                       !string.IsNullOrEmpty(extDriverDate));
                    bool targetMicrosoft = TRSrv.IsProviderMicrosoft(targetDriverProvider);
                    bool baseMicrosoft = TRSrv.IsProviderMicrosoft(extDriverProvider);

                    if (!string.IsNullOrEmpty(targetDriverProvider) && !string.IsNullOrEmpty(extDriverProvider) &&
                        targetDriverProvider != extDriverProvider)
                    {
                        if (baseMicrosoft && !targetMicrosoft)
                        {
                            driverVersionComparison = 1;
                        }
                        else if (!baseMicrosoft && targetMicrosoft)
                        {
                            driverVersionComparison = -1;
                        }
                    }

                    int compareResultType = (int)CompareResultType.BothDiff;
                    if (manufacturerComparison.Equals(SAME) && driverProviderComparison.Equals(SAME) && driverDateComparison == 0 && driverVersionComparison == 0)
                    {
                        compareResultType = (int)CompareResultType.BothSame;
                    }

                    DataRow newRow = DT.NewRow();

                    newRow[COL_CLASS_GUID] = extRow[COL_CLASS_GUID];
                    newRow[COL_CLASS_NAME] = extRow[COL_CLASS_NAME];
                    newRow[COL_CLASS_DESC] = extRow[COL_CLASS_DESC];
                    newRow[COL_FRIENDLY_NAME] = extRow[COL_FRIENDLY_NAME];
                    newRow[COL_DEVICEID] = extRow[COL_DEVICEID];
                    newRow[COL_HARDWAREID] = extRow[COL_HARDWAREID];
                    // These base columns are assigned again below from the same values.
                    newRow[COL_MANUFACTURER_BASE] = extRow[COL_MANUFACTURER];
                    newRow[COL_DRIVER_PROVIDER_BASE] = extRow[COL_DRIVER_PROVIDER];
                    newRow[COL_DRIVER_DATE_BASE] = extRow[COL_DRIVER_DATE];
                    newRow[COL_DRIVER_VERSION_BASE] = extRow[COL_DRIVER_VERSION];

                    newRow[COL_OFFLINE_TARGET] = 0;
                    if (dvTarget.Table.Columns.Contains(COL_OFFLINE))
                    {
                        newRow[COL_OFFLINE_TARGET] = dvTarget[dvTargetIndex][COL_OFFLINE];
                    }

                    newRow[COL_MANUFACTURER_TARGET] = targetManufacturer;
                    newRow[COL_DRIVER_PROVIDER_TARGET] = targetDriverProvider;
                    newRow[COL_DRIVER_DATE_TARGET] = targetDriverDate;
                    newRow[COL_DRIVER_VERSION_TARGET] = targetDriverVersion;

                    newRow[COL_OFFLINE_BASE] = 0;
                    if (dvReference.Table.Columns.Contains(COL_OFFLINE))
                    {
                        newRow[COL_OFFLINE_BASE] = dvReference[dvReferenceIndex][COL_OFFLINE];
                    }
                    newRow[COL_MANUFACTURER_BASE] = extManufacturer;
                    newRow[COL_DRIVER_PROVIDER_BASE] = extDriverProvider;
                    newRow[COL_DRIVER_DATE_BASE] = extDriverDate;
                    newRow[COL_DRIVER_VERSION_BASE] = extDriverVersion;

                    newRow[COL_MANUFACTURER] = (manufacturerComparison == SAME)
                        ? targetManufacturer
                        : CompareResult.JoinTargetAndReference(targetManufacturer, extManufacturer);
                    newRow[COL_DRIVER_PROVIDER] = (driverProviderComparison == SAME)
                        ? targetDriverProvider
                        : CompareResult.JoinTargetAndReference(targetDriverProvider, extDriverProvider);
                    newRow[COL_DRIVER_DATE] = (driverDateComparison == 0)
                        ? targetDriverDate
                        : CompareResult.JoinTargetAndReference(targetDriverDate, extDriverDate);
                    newRow[COL_DRIVER_VERSION] = (driverVersionComparison == 0)
                        ? targetDriverVersion
                        : CompareResult.JoinTargetAndReference(targetDriverVersion, extDriverVersion);
                    newRow["CompareResultType"] = compareResultType;
                    newRow[COL_SAME_MANUFACTURER] = manufacturerComparison;
                    newRow[COL_SAME_DRIVER_PROVIDER] = driverProviderComparison;
                    newRow[COL_SAME_DRIVER_DATE] = driverDateComparison;
                    newRow[COL_SAME_DRIVER_VERSION] = driverVersionComparison;
                    newRow["Recommendation"] = RecommendationType.AddRecommended;
                    newRow["RecommendationComments"] = Resources.Strings.EXTENSION_DRIVER_RECOMMENDED;

                    // Extension: Copy solutions from Extension row to the new device row
                    bool criticalRelease = false;
                    if (rowToViewMap != null && rowToViewMap.TryGetValue(extRow, out var extRowView))
                    {
                        var extensionSolutions = Solutions.GetSolutions(extRowView);

                        if (extensionSolutions != null)
                        {
                            foreach (var sp in extensionSolutions)
                            {
                                // This changes the shared solution objects. The same list instance
                                // is stored in the new row.
                                sp.Info.Category = CLASS_EXTENSION;
                                if (sp.IsReleaseTypeCritical) { criticalRelease = true; }
                            }
                            newRow["Solutions"] = extensionSolutions;
                        }
                    }

                    // format final column values and recommendations
                    newRow["CompareResultType"] = compareResultType;

                    var drivercompresult = compareBothDriverDateExist && driverDateComparison != 0 ? driverDateComparison : driverVersionComparison;

                    // Base driver provider equal to target driver provider and driver version and date are same, i.e. MS target and MS base driver.
                    if (drivercompresult == 0)
                    {
                        newRow["CompareResultType"] = (int)CompareResultType.BothSame;
                        newRow["RecommendationComments"] = Resources.Strings.INSTALLED;
                        Logger.Default.Verbose("Device " + resolvedTargetDeviceId + " CompareResult BothSame because DriverDate or Version are same", false);
                    }
                    else if (drivercompresult > 0)
                    {
                        newRow["CompareResultType"] = (int)CompareResultType.BothDiff;
                    }
                    // target < (oem or win7) base value
                    else if (drivercompresult < 0 || (targetMicrosoft && !baseMicrosoft))
                    {
                        RecommendationRowMethods.RecommendationOutOfDate(newRow, criticalRelease, null);
                        if (string.IsNullOrEmpty(targetDriverVersion))
                        {
                            // has to be at least one inline item if the 'driver versioon' portion of the cell UI is empty otherwise the cell is not rendered
                            newRow[COL_DRIVER_VERSION_TARGET] = Resources.Strings.NOT_AVAILABLE;
                            newRow["RecommendationComments"] = Resources.Strings.MANUAL_CHECK_REQUIRED;
                            Logger.Default.Verbose("Device " + resolvedTargetDeviceId + " target does not have a device driver version", false);
                        }
                        if (baseMicrosoft)
                        {
                            TRBase.ReplaceBaseVersionWithTarget(newRow, COL_DRIVER_VERSION_BASE, COL_DRIVER_VERSION_TARGET, COL_DRIVER_VERSION);
                            Logger.Default.Verbose("Device " + resolvedTargetDeviceId + " CompareResult not actionable. Exclude from recommendations. Base driver is MS or inbox", false);
                        }
                        else if (targetMicrosoft)
                        {
                            RecommendationRowMethods.RecommendationOutOfDate(newRow, criticalRelease, Resources.Strings.INBOX_DRIVER_FOUND_VENDOR_RECOMMENDED);
                            Logger.Default.Verbose("Device " + resolvedTargetDeviceId + " CompareResult critical; MS target is an inbox driver. Recommend using non-MS base", false);
                        }
                    }

                    // If NOT installed, mark as Base; but limit to cases when NO target driver date is set; this now accounts for MIABase
                    // Otherwise if the driver was found, but dated
                    string classGuid = newRow[COL_CLASS_GUID].ToString();
                    var deviceId = newRow[COL_DEVICEID].ToString();

                    if (!IsDriverInstalled(classGuid, deviceId) && string.IsNullOrEmpty(targetDriverDate))
                    {
                        newRow["CompareResultType"] = (int)CompareResultType.Missing;
                        newRow["Recommendation"] = (int)RecommendationType.AddCriticalRecommended;
                        newRow["RecommendationComments"] = Resources.Strings.HP_INSTALL_CRITICAL;
                        Logger.Default.Verbose("Device " + resolvedTargetDeviceId + " Target has no driver and driverDateTarget is null; mark as critical recommendation", false);
                    }
                    // Do not add~Base~ these devices while enumerating
                    else if (DeviceIdsToIgnore.Any(ignore => deviceId.ToUpper().StartsWith(ignore)))
                    {
                        Logger.Default.Verbose("Device " + resolvedTargetDeviceId + " ignored", false);
                        return;
                    }

                    DT.Rows.Add(newRow);
                    recommendedExtensions.Add(GetExtensionKey(extDeviceId, extClassGuid));
                }
            }
        }

        /// <summary>
        /// Caches Extension rows from reference device data with their DeviceIdentifiers.
        /// Pre-caches parsed DeviceIdentifiers to avoid repeated parsing in loops.
        /// Eliminates redundant Select() queries in extension recommendation methods.
        /// </summary>
        /// <param name="dvReference">Reference device data view</param>
        private void CacheExtensionDrivers(DataView dvReference)
        {
            extensionDriverCache = new List<(DataRow, DeviceIdentifier)>();
            softpaqToDeviceMap = new Dictionary<string, DeviceIdentifier>(StringComparer.OrdinalIgnoreCase);
            extensionSoftpaqs = new List<SolutionSoftpaq>();
            extensionSoftpaqIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // When the reference is null, recommendedExtensions is not cleared, so keys from an
            // earlier run remain.
            if (dvReference == null) return;

            // Clear the recommendedExtensions set to start fresh
            recommendedExtensions.Clear();

            foreach (DataRowView rowView in dvReference)
            {
                var row = rowView.Row;
                // Find Extension class rows
                if (string.Equals(row[COL_CLASS_NAME] as string, CLASS_EXTENSION, StringComparison.OrdinalIgnoreCase))
                {
                    // Pre-cache parsed DeviceIdentifier to avoid repeated parsing in loops
                    DeviceIdentifier cachedParsedId;
                    TryCreateDeviceIdentifier(row[COL_DEVICEID] as string, out cachedParsedId);
                    extensionDriverCache.Add((row, cachedParsedId));

                    // Get solutions for this Extension row
                    var solutions = Solutions.GetSolutions(rowView);
                    // Extension rows that cannot be parsed stay in the cache, but their SoftPaqs
                    // are never queued or mapped.
                    if (solutions != null && cachedParsedId != null)
                    {
                        foreach (var softpaq in solutions)
                        {
                            // Map SoftPaq ID to device identifier
                            // Note: If SoftPaq maps to multiple devices, only the first mapping is retained
                            if (!softpaqToDeviceMap.ContainsKey(softpaq.Info.Id))
                            {
                                softpaqToDeviceMap[softpaq.Info.Id] = cachedParsedId;
                            }

                            // Cache unique extension SoftPaqs
                            if (extensionSoftpaqIds.Add(softpaq.Info.Id))
                            {
                                extensionSoftpaqs.Add(softpaq);
                            }
                        }
                    }
                }
            }
        }

        private string GetExtensionKey(string deviceId, string classGuid)
        {
            // The key is case-sensitive, even though the other id comparisons ignore case.
            return deviceId + "|" + classGuid;
        }

        private bool IsExtensionAlreadyRecommended(string deviceId, string classGuid)
        {
            return recommendedExtensions.Contains(GetExtensionKey(deviceId, classGuid));
        }

        /// <summary>
        /// Builds a mapping from DataRow references to their corresponding DataRowView instances
        /// for efficient lookups during extension driver processing.
        /// </summary>
        /// <param name="dvReference">Reference device data view to cache from</param>
        private void BuildRowViewMap(DataView dvReference)
        {
            // The map keys on DataRow references. It is valid only for the dvBase rows of this
            // Compare call.
            rowToViewMap = new Dictionary<DataRow, DataRowView>(dvReference?.Count ?? 0);

            if (dvReference == null)
                return;

            foreach (DataRowView rowView in dvReference)
            {
                rowToViewMap[rowView.Row] = rowView;
            }

            Logger.Default.Verbose($"Cached {rowToViewMap.Count} DataRow → DataRowView mappings");
        }

        /// <summary>
        /// Caches DetailFileInformation entries for extension SoftPaqs for performance.
        /// </summary>
        private void CacheDetailFileInformation()
        {
            softpaqToDetailMap = new Dictionary<string, List<DetailFileInfo>>(StringComparer.OrdinalIgnoreCase);

            var workflow = _workflowCtrl;
            var collection = workflow?.DetailFileInformation;
            // Without a workflow controller set through SetWorkflowCtrl, the map stays empty.
            // Every extension then counts as having no details and is left alone.
            if (collection == null || extensionSoftpaqs == null || extensionSoftpaqs.Count == 0)
                return;

            foreach (var sp in extensionSoftpaqs)
            {
                var details = collection.GetBySoftPaqId(sp.Info.Id);
                if (details?.Count > 0)
                {
                    softpaqToDetailMap[sp.Info.Id] = details;
                }
            }
        }

        /// <summary>
        /// Caches all device IDs that have non-None base driver recommendations in DT.
        /// This avoids repeatedly searching DT inside the extension driver evaluation loops.
        /// </summary>
        private void CacheBaseDriverDeviceIds()
        {
            recommendedBaseDeviceIds = new HashSet<DeviceIdentifier>();

            // When DT is null, the null-conditional gives null, not 0. The loop below then throws.
            if (DT?.Rows.Count == 0) return;

            foreach (DataRow row in DT.Rows)
            {
                // Skip extension rows
                if (string.Equals(row[COL_CLASS_NAME] as string, CLASS_EXTENSION, StringComparison.OrdinalIgnoreCase))
                    continue;

                var recType = row["Recommendation"];
                // Any recommendation other than None qualifies.
                if (recType != null && recType != DBNull.Value &&
                    Enum.IsDefined(typeof(RecommendationType), recType) &&
                    (RecommendationType)recType != RecommendationType.None)
                {
                    var deviceId = row[COL_DEVICEID] as string;
                    // Try to parse into DeviceIdentifier and insert into the set
                    if (TryCreateDeviceIdentifier(deviceId, out var id))
                    {
                        recommendedBaseDeviceIds.Add(id);
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to create a DeviceIdentifier from the string deviceId.
        /// Returns true on success, false otherwise.
        /// </summary>
        private bool TryCreateDeviceIdentifier(string deviceId, out DeviceIdentifier identifier)
        {
            identifier = null;
            if (string.IsNullOrWhiteSpace(deviceId)) return false;
            try
            {
                identifier = new IXVEVO.Manageability.Data.ComplexDataClasses.DeviceIdentifier(deviceId);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Initializations
    }
}
