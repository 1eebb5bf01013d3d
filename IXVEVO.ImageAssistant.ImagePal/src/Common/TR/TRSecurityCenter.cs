namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    using IXVEVO.ImageAssistant.ImagePal.Resources;
    using IXVEVO.ImageAssistant.ImagePal.ViewModels;
    using System;
    using System.Data;
    using System.IO;
    using System.Management;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;


    /// <summary>
    /// Evaluates one collected report for firewall, antivirus, antispyware, BIOS password and
    /// Secure Platform Management state, and certificates. Compare fills the detail tables
    /// (DTFirewall, DTAntiVirus, DTAntiSpyware, DTBIOSSecurity) and the summary table DT.
    /// GetSummary then turns those into colours, an overall rating and report rows.
    /// </summary>
    public class TRSecurityCenter : TRBase
    {
        #region Constants

        /// <summary>
        /// The lock bios version setting
        /// </summary>
        private static readonly string LOCK_BIOS_VERSION_SETTING = "Lock BIOS Version";

        /// <summary>
        /// The BIO s_ setting
        /// </summary>
        private const string XPATH_BIOSSETTINGS = "/ImagePal/BIOSSettings";

        /// <summary>
        /// The firewall
        /// </summary>
        private const string XPATH_FIREWALL = "/ImagePal/SystemInfo/Firewall";

        /// <summary>
        /// The antivirus
        /// </summary>
        private const string XPATH_ANTIVIRUS = "/ImagePal/SystemInfo/AntiVirus";

        /// <summary>
        /// The antispyware
        /// </summary>
        private const string XPATH_ANTISPYWARE = "/ImagePal/SystemInfo/AntiSpyware";

        /// <summary>
        /// The on
        /// </summary>
        private const string STR_ON = "On";

        /// <summary>
        /// The off
        /// </summary>
        private const string STR_OFF = "Off";

        /// <summary>
        /// The snoozed
        /// </summary>
        private const string STR_SNOOZED = "Snoozed";

        /// <summary>
        /// The expired
        /// </summary>
        private const string STR_EXPIRED = "Expired";

        /// <summary>
        /// The uptodate
        /// </summary>
        private const string STR_UPTODATE = "Up-to-date";

        /// <summary>
        /// The outofdate
        /// </summary>
        private const string STR_OUTOFDATE = "Out-of-date";

        /// <summary>
        /// The col name
        /// </summary>
        public const string COL_NAME      = "Name";

        /// <summary>
        /// The col state
        /// </summary>
        public const string COL_STATE     = "State";

        /// <summary>
        /// The col timestamp
        /// </summary>
        public const string COL_TIMESTAMP = "Timestamp";

        /// <summary>
        /// The col status
        /// </summary>
        public const string COL_STATUS    = "Status";

        /// <summary>
        /// The col state base
        /// </summary>
        public const string COL_STATE_BASE = "StateBase";

        /// <summary>
        /// The col category
        /// </summary>
        public const string COL_CATEGORY  = "Category";

        /// <summary>
        /// The boo l_ st r_ true
        /// </summary>
        public const string BOOL_STR_TRUE = "1";

        /// <summary>
        /// The default data sort
        /// </summary>
        private const string DEFAULT_DATA_SORT = "Name ASC, State ASC";

        /// <summary>
        /// The WM i_ setu p_ password
        /// </summary>
        private const string WMI_SETUP_PASSWORD = "Setup Password";

        #endregion Constants

        /// <summary>
        /// the _ certificates
        /// </summary>
        private TRCertificates _Certificates = new TRCertificates();

        /// <summary>
        /// Whether firewall information was found in the report.
        /// </summary>
        private bool _FirewallInfoAvailable;

        /// <summary>
        /// Whether antivirus information was found in the report.
        /// </summary>
        private bool _AntiVirusInfoAvailable;

        /// <summary>
        /// Whether antispyware information was found in the report.
        /// </summary>
        private bool _AntiSpywareInfoAvailable;

        /// <summary>
        /// The BIOS settings view parsed from the last report.
        /// </summary>
        private DataView _lastParsedBiosSettingsDataView;

        /// <summary>
        /// Initializes a new instance of the <see cref="TRSecurityCenter"/> class.
        /// </summary>
        public TRSecurityCenter() : base(null)
        {
        }

        /// <summary>
        /// Gets or sets the bio s_ security.
        /// </summary>
        /// <value>The bio s_ security.</value>
        public DataTable DTBIOSSecurity { get; private set; }

        /// <summary>
        /// Gets or sets the firewall.
        /// </summary>
        /// <value>The firewall.</value>
        public DataTable DTFirewall { get; private set; }

        /// <summary>
        /// Gets or sets the antivirus.
        /// </summary>
        /// <value>The antivirus.</value>
        public DataTable DTAntiVirus { get; private set; }

        /// <summary>
        /// Gets or sets the anti spyware.
        /// </summary>
        /// <value>The anti spyware.</value>
        public DataTable DTAntiSpyware { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is bios setup password available.
        /// </summary>
        /// <value><c>true</c> if this instance is bios setup password available; otherwise, <c>false</c>.</value>
        public bool IsBIOSSetupPasswordAvailable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is bios setup password set.
        /// </summary>
        /// <value><c>true</c> if this instance is bios setup password set; otherwise, <c>false</c>.</value>
        public bool IsBIOSSetupPasswordSet { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is beam enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is beam enabled; otherwise, <c>false</c>.</value>
        public bool? IsBeamEnabled { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is secure platform management provisioned.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is secure platform management provisioned; otherwise, <c>false</c>.</value>
        public bool? IsSecurePlatformManagementProvisioned { get; private set; }

        public bool IsLockBiosVersion { get; private set;}
        #region Methods

        /// <summary>
        /// The colour-coded state of each security area as shown in the summary. Every field is
        /// assigned by GetSummary, so a default instance is never shown as it stands.
        /// </summary>
        public struct SummaryDisplay
        {
            public string AntiVirusStateAndStatus { get; set; }
            public System.Windows.Media.Brush AntiVirusColor { get; set; }
            public string AntiSpywareStateAndStatus { get; set; }
            public System.Windows.Media.Brush AntiSpywareColor { get; set; }
            public string FirewallState { get; set; }
            public System.Windows.Media.Brush FirewallColor { get; set; }
            public string BIOSSetupPasswordState { get; set; }
            public System.Windows.Media.Brush BIOSSetupPasswordColor { get; set; }
            public Visibility BIOSSetupPasswordStateBangVisibility { get; set; }
            public string BiosSetupSecurityState { get; set; }
            public System.Windows.Media.Brush BiosSetupSecurityColor { get; set; }

            // Certificates
            public string CertificatesState { get; set; }
            public System.Windows.Media.Brush CertificatesStateColor { get; set; }
            public Visibility CertificatesStateBangVisibility { get; set; }
        }

        /// <summary>
        /// Recomputes the summary from the tables filled by the last Compare. OverallResult is
        /// reset to Good here and afterwards only ever raised. The rating is therefore the worst
        /// outcome of any area, whatever order the areas are checked in.
        /// </summary>
        public SummaryDisplay GetSummary(WorkFlowType workFlow)
        {
            SummaryDisplay summary = new SummaryDisplay();
            DataRow[] result = new DataRow[] { };

            // The comparisons below (OverallResult < X) depend on the enum order Good < Warning <
            // Error. Reordering CompareResultOverallType would change every rating.
            OverallResult = CompareResultOverallType.Good;
            ResultsHtml = new StringBuilder();

            // ResultsHtml receives the antivirus, antispyware, firewall and certificate rows.
            // ResultsHtml2 receives only the setup password row. The BIOS setup security state is
            // not written to either.
            ResultsHtml2 = new StringBuilder();

            // Certificates
            summary.CertificatesState = Strings.NOT_APPLICABLE;
            summary.CertificatesStateColor = OkColor;
            summary.CertificatesStateBangVisibility = Visibility.Collapsed;
            // With no certificate rows the state stays Not Applicable with the OK colour and does
            // not affect the rating.
            if (_Certificates.DT.Rows.Count > 0)
            {
                summary.CertificatesState = Strings.OK;
                summary.CertificatesStateColor = OkColor;
                if (!_Certificates.AllGood)
                {
                    summary.CertificatesState = Strings.AT_RISK;
                    summary.CertificatesStateColor = TRBase.ErrorColor;
                    summary.CertificatesStateBangVisibility = Visibility.Visible;
                    if (OverallResult < CompareResultOverallType.Error)
                    {
                        OverallResult = CompareResultOverallType.Error;
                    }
                }
            }

            // This must run before SetBiosSetupSecurityState. When no password info is found, or
            // Enhanced BIOS Authentication is on, it clears both password flags that
            // GetBiosSetupSecurityState reads.
            SetBiosSetupPasswordState(ref summary, ref result);
            SetBiosSetupSecurityState(ref summary);

            if (_FirewallInfoAvailable)
            {
                // States in DTFirewall were already mapped to the localized strings when the table
                // was built. The filter must therefore use Strings.ON, not the raw report text
                // "On". One On row is enough for the whole firewall to count as On.
                result = DTFirewall.Select("{0} = '{1}'".FormatWith(COL_STATE, Strings.ON));
                summary.FirewallColor = OkColor;
                summary.FirewallState = Strings.ON;

                if (result.Length == 0)
                {
                    summary.FirewallState = Strings.OFF;
                    summary.FirewallColor = TRBase.ErrorColor;
                    if (OverallResult < CompareResultOverallType.Error)
                    {
                        OverallResult = CompareResultOverallType.Error;
                    }
                }
            }
            else
            {
                summary.FirewallState = Strings.NOT_AVAILABLE;
                summary.FirewallColor = OkColor;
            }

            // Antivirus outcomes. If any row is On, the state shows that row's state and status.
            // Otherwise it shows Off plus the first Off row's status, if one exists, and the
            // rating rises to Error. The substring check further down can then override the
            // colour.
            if (_AntiVirusInfoAvailable)
            {
                result = DTAntiVirus.Select("{0} = '{1}'".FormatWith(COL_STATE, Strings.ON));
                summary.AntiVirusStateAndStatus = Strings.ON;
                summary.AntiVirusColor   = OkColor;

                if (result.Length == 0)
                {
                    result = DTAntiVirus.Select("{0} = '{1}'".FormatWith(COL_STATE, Strings.OFF));
                    summary.AntiVirusColor  = TRBase.ErrorColor;
                    if (result.Length == 0)
                    {
                        summary.AntiVirusStateAndStatus = Strings.OFF;
                    }
                    else
                    {
                        // Example: a row with state Off and status Out-of-date gives "Off,
                        // Out-of-date" (in the localized text).
                        summary.AntiVirusStateAndStatus = Strings.OFF + ", " + result[0][COL_STATUS]?.ToString();
                    }

                    if (OverallResult < CompareResultOverallType.Error)
                    {
                        OverallResult = CompareResultOverallType.Error;
                    }
                }
                else
                {
                    summary.AntiVirusStateAndStatus = result[0][COL_STATE]?.ToString() + ", " + result[0][COL_STATUS]?.ToString();
                    summary.AntiVirusColor = TRBase.OkColor;         
                }

                // This runs after the branches above and overrides their colour. Any text
                // containing the localized Off or Out-of-date, compared case-insensitively,
                // becomes the fair colour. Example: "On, Out-of-date" turns fair and raises the
                // rating to Warning. An Off result also turns fair, but the Error already recorded
                // stays, because the rating is never lowered.
                if (summary.AntiVirusStateAndStatus.ToLower().Contains(Strings.OFF.ToLower()) ||
                    summary.AntiVirusStateAndStatus.ToLower().Contains(Strings.OUT_OF_DATE.ToLower()))
                {
                    summary.AntiVirusColor   = FairStatusColor;
                    if (OverallResult < CompareResultOverallType.Warning)
                    {
                        OverallResult = CompareResultOverallType.Warning;
                    }
                }
                else
                {
                    summary.AntiVirusColor = OkColor;
                }
            }
            else
            {
                summary.AntiVirusStateAndStatus = Strings.NOT_AVAILABLE;
                summary.AntiVirusColor   = OkColor;
            }

            // Antispyware follows the antivirus steps, with one difference. The rating rises to
            // Error only when there is neither an On row nor an Off row. An Off row with a status
            // leads only to the Warning from the substring check below.
            if (_AntiSpywareInfoAvailable)
            {
                result = DTAntiSpyware.Select("{0} = '{1}'".FormatWith(COL_STATE, Strings.ON));
                summary.AntiSpywareStateAndStatus = Strings.ON;
                summary.AntiSpywareColor  = OkColor;

                if (result.Length == 0)
                {
                    result = DTAntiSpyware.Select("{0} = '{1}'".FormatWith(COL_STATE, Strings.OFF));
                    summary.AntiSpywareColor = TRBase.ErrorColor;
                    if (result.Length == 0)
                    {
                        summary.AntiSpywareStateAndStatus = Strings.OFF;
                        if (OverallResult < CompareResultOverallType.Error)
                    {
                        OverallResult = CompareResultOverallType.Error;
                    }
                    }
                    else
                    {
                        summary.AntiSpywareStateAndStatus = Strings.OFF + ", " + result[0][COL_STATUS]?.ToString();
                    }
                    
                }
                else
                {
                    summary.AntiSpywareStateAndStatus = result[0][COL_STATE]?.ToString() + ", " + result[0][COL_STATUS]?.ToString();
                    summary.AntiSpywareColor = TRBase.OkColor;
                }

                // Same override as for antivirus: any text containing Off or Out-of-date ends with
                // the fair colour, and at least Warning.
                if (summary.AntiSpywareStateAndStatus.ToLower().Contains(Strings.OFF.ToLower()) ||
                    summary.AntiSpywareStateAndStatus.ToLower().Contains(Strings.OUT_OF_DATE.ToLower()))
                {
                    summary.AntiSpywareColor  = FairStatusColor;
                    if (OverallResult < CompareResultOverallType.Warning)
                    {
                        OverallResult = CompareResultOverallType.Warning;
                    }
                }
                else
                {
                    summary.AntiSpywareColor = OkColor;
                }
            }
            else
            {
                summary.AntiSpywareStateAndStatus = Strings.NOT_AVAILABLE;
                summary.AntiSpywareColor   = OkColor;
            }

            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.ANTI_VIRUS, ReportHTML.ItemColor(summary.AntiVirusColor), summary.AntiVirusStateAndStatus);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.ANTI_SPYWARE, ReportHTML.ItemColor(summary.AntiSpywareColor), summary.AntiSpywareStateAndStatus);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.FIREWALL, ReportHTML.ItemColor(summary.FirewallColor), summary.FirewallState);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.CERTIFICATES, ReportHTML.ItemColor(summary.CertificatesStateColor), summary.CertificatesState);

            ResultsHtml2.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, Strings.SETUP_PASSWORD, ReportHTML.ItemColor(summary.BIOSSetupPasswordColor), summary.BIOSSetupPasswordState);
            
            return summary;
        }

        /// <summary>
        /// Gets the state of the bios setup security. Returns either the name of the constant (in these functions)
        /// or the actual localized string itself.
        /// </summary>
        /// <param name="securityColor">Color of the security.</param>
        /// <param name="returnNameof">if set to <c>true</c> [return nameof].</param>
        /// <returns>System.String.</returns>
        public string GetBiosSetupSecurityState(out Brush securityColor, bool returnNameof)
        {
            // Precedence: Enhanced BIOS Authentication enabled wins over a set setup password, and
            // anything else is reported as not protected. IsBeamEnabled is nullable, so null
            // counts as not enabled.
            if (IsBeamEnabled == true)
            {
                securityColor = TRBase.OkColor;
                // With returnNameof the caller gets the constant's name, for example
                // "PROTECTED_BY_BEAM", rather than the localized text. This gives a
                // language-independent key.
                return returnNameof ? nameof(Strings.PROTECTED_BY_BEAM) : Strings.PROTECTED_BY_BEAM;
            }
            else if (IsBIOSSetupPasswordAvailable && IsBIOSSetupPasswordSet)
            {
                securityColor = TRBase.OkColor;
                return returnNameof ? nameof(Strings.PROTECTED_BY_PASSWORD) : Strings.PROTECTED_BY_PASSWORD;
            }
            else
            {
                securityColor = TRBase.FairStatusColor;
                return returnNameof ? nameof(Strings.BIOS_NOT_PROTECTED) : Strings.BIOS_NOT_PROTECTED;
            }
        }

        /// <summary>
        /// Sets the state of the bios setup security.
        /// </summary>
        /// <param name="summary">The summary.</param>
        private void SetBiosSetupSecurityState(ref SummaryDisplay summary)
        {
            Brush securityColor;
            summary.BiosSetupSecurityState = GetBiosSetupSecurityState(out securityColor, returnNameof: false);
            summary.BiosSetupSecurityColor = securityColor;
        }

        /// <summary>
        /// Sets the state of the bios setup password.
        /// </summary>
        /// <param name="summary">The summary.</param>
        /// <param name="result">The result.</param>
        private void SetBiosSetupPasswordState(ref SummaryDisplay summary, ref DataRow[] result)
        {
            // When Enhanced BIOS Authentication is enabled, the password is reported as Not
            // Available even if a password row exists. A null IsBeamEnabled counts as not enabled.
            if (IsBIOSSetupPasswordAvailable && !(IsBeamEnabled ?? false))
            {
                // Rows in DTBIOSSecurity store the localized Set or Not Set, so the filter uses
                // Strings.SET.
                result = DTBIOSSecurity.Select("{0} = '{1}'".FormatWith(COL_STATE, Strings.SET));
                summary.BIOSSetupPasswordColor = OkColor;
                summary.BIOSSetupPasswordState = Strings.SET;
                summary.BIOSSetupPasswordStateBangVisibility = Visibility.Collapsed;

                if (result.Length == 0)
                {
                    summary.BIOSSetupPasswordState = Strings.NOT_SET;
                    summary.BIOSSetupPasswordColor = FairStatusColor;
                    // The warning mark is shown only when the reference report's general info has
                    // FromHP set. The rating still rises to Warning either way.
                    if (TRSrv.ReferenceGeneralInfo.FromHP)
                    {
                        summary.BIOSSetupPasswordStateBangVisibility = Visibility.Visible;
                    }
                    if (OverallResult < CompareResultOverallType.Warning)
                    {
                        OverallResult = CompareResultOverallType.Warning;
                    }
                }
            }
            else
            {
                summary.BIOSSetupPasswordState = Strings.NOT_AVAILABLE;
                summary.BIOSSetupPasswordColor = OkColor;
                summary.BIOSSetupPasswordStateBangVisibility = Visibility.Collapsed;
                // Clearing both flags here makes the later security state fall through to "not
                // protected" unless Enhanced BIOS Authentication is enabled.
                IsBIOSSetupPasswordAvailable = false;
                IsBIOSSetupPasswordSet = false;
            }
        }

        /// <summary>
        /// Reads the security information from the target report and compares the certificates.
        /// </summary>
        /// <param name="xmlTarget">the target report</param>
        /// <param name="xmlReference">the reference report</param>
        /// <param name="error">the error</param>
        /// <param name="errorInTarget">Is error in target file or not</param>
        /// <param name="param">unused parameter</param>
        /// <param name="callbacks">the compare callbacks</param>
        /// <returns>System.Boolean</returns>
        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, TRBase.CompareCallbacks callbacks = null)
        {
            // Reads each section of the target report in a fixed order. The first step that
            // reports an error skips every later step, and that error message is returned.
            Logger.Default.WriteLine("Analyzing Security information");

            // This stays true unless the certificate comparison sets it, so failures in the
            // earlier sections are attributed to the target report.
            errorInTarget = true;

            // Every flag is reset first because the instance is reused. Otherwise values from a
            // previous report would leak into this one, since the handlers below only set a flag
            // when a matching row is present.
            IsBIOSSetupPasswordAvailable = false;
            IsBIOSSetupPasswordSet = false;
            IsBeamEnabled = null;
            IsSecurePlatformManagementProvisioned = null;
            IsLockBiosVersion = false;
            _FirewallInfoAvailable = false;
            _AntiVirusInfoAvailable = false;
            _AntiSpywareInfoAvailable = false;

            // DT must exist before the section readers run, because each AddTo... method also
            // appends a summary row to DT.
            DT = CreateSecurityInfoTable();

            DTFirewall = GetFirewallInfo(xmlTarget, out error);
            if (string.IsNullOrEmpty(error))
            {
                DTAntiVirus = GetAntiVirusInfo(xmlTarget, out error);
            }

            if (string.IsNullOrEmpty(error))
            {
                DTAntiSpyware = GetAntiSpywareInfo(xmlTarget, out error);
            }

            if (string.IsNullOrEmpty(error))
            {
                DTBIOSSecurity = GetBiosSecurityInfo(xmlTarget, out error);
            }

            if (string.IsNullOrEmpty(error))
            {
                // This depends on _lastParsedBiosSettingsDataView, which GetBiosSecurityInfo sets.
                // It must therefore stay after that step.
                BiosUpdateCredentialPolicy = GetBiosUpdateCredentialPolicy();
            }

            if (string.IsNullOrEmpty(error))
            {
                _Certificates.Compare(xmlTarget, xmlReference, out error, out errorInTarget);
            }

            return (string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Sets up the recommendations for security.
        /// </summary>
        public override void GetRecommendations()
        {
            Logger.Default.WriteLine("Setting up recommendations for Security");
            base.GetRecommendations();
        }

        #region Security info - Bios Security

        /// <summary>
        /// Gets the bios security info.
        /// </summary>
        /// <param name="xml">The report.</param>
        /// <param name="error">The error.</param>
        /// <returns>DataTable.</returns>
        private DataTable GetBiosSecurityInfo(StreamReader xml, out string error)
        {
            // Returns null with the exception message on a load failure. Otherwise it returns a
            // results table, which is empty when the report has no BIOS settings.
            error = string.Empty;

            DataSet securityDS;
            try
            {
                securityDS = XmlHelper.LoadConfig(xml, XPATH_BIOSSETTINGS);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }

            TRBIOSSettings.AdditionalColumns additionalColumns;
            // The view is also kept so the update credential policy can be looked up later without
            // reloading the report.
            var securityDV        = TRBIOSSettings.GetDataView(securityDS, out additionalColumns, "Path ASC, Name ASC, Value ASC");
            _lastParsedBiosSettingsDataView = securityDV;

            DataTable dtResult = CreateResultsBiosSecurityTable();

            if (securityDV != null)
            {
                int i = 0;
                // Each row goes through the handlers in AddToBiosSecurityTable, which set the BIOS
                // flags as a side effect.
                while (i < securityDV.Count)
                {
                    AddToBiosSecurityTable(dtResult, securityDV[i].Row, additionalColumns);
                    i += 1;
                }

                // Clear out pending beam enable if platform management is not provisioned.
                if (!(IsSecurePlatformManagementProvisioned ?? false))
                {
                    if (IsBeamEnabled ?? false)
                    {
                        IsBeamEnabled = false;
                    }
                }
            }

            return dtResult;
        }

        /// <summary>
        /// Adds to bios security table.
        /// </summary>
        /// <param name="dt">The dt.</param>
        /// <param name="drFromXml">The dr from XML.</param>
        /// <param name="additionalColumns">Additional columns from the dataview</param>
        private void AddToBiosSecurityTable(DataTable dt, DataRow drFromXml, TRBIOSSettings.AdditionalColumns additionalColumns)
        {
            // Name, Value and Path are required columns; a missing one throws. Class is optional
            // and is read only when the view reports it.
            var name  = drFromXml[COL_NAME].ToString();
            var value = drFromXml["Value"].ToString();
            var path  = drFromXml["Path"].ToString();
            var className = additionalColumns.HasClass ? drFromXml["Class"].ToString() : string.Empty;

            // Process the row that we are interested in.
            if (!HandleLockBiosVersion(name, value) &&
                !HandleBiosPasswords(dt, className, name, value) &&
                !HandleBiosSecurePlatformManagement(dt, path, name, value))
            {
            }
        }

        /// <summary>
        /// Sets IsLockBiosVersion from the "Lock BIOS Version" row. Any name matches regardless of
        /// class or path, compared case-insensitively. Any value other than the enable value,
        /// including empty, yields false.
        /// </summary>
        private bool HandleLockBiosVersion(string name, string value)
        {
            if (!name.Equals(LOCK_BIOS_VERSION_SETTING, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            else
            {
                IsLockBiosVersion = value.Equals(TRBIOSSettings.ValueEnable, StringComparison.OrdinalIgnoreCase);
                Logger.Default.Verbose($"The Lock BIOS Version setting is IsLockBiosVersion={IsLockBiosVersion} (value='{value}')");
                return true;
            }
        }
        /// <summary>
        /// Handle Bios passwords.
        /// </summary>
        /// <param name="dt">Result data table</param>
        /// <param name="className">The WMI class name</param>
        /// <param name="name">Row name</param>
        /// <param name="value">The value</param>
        /// <returns><see langword="true" /> if it was handled; otherwise <see langword="false" /></returns>
        private bool HandleBiosPasswords(DataTable dt, string className, string name, string value)
        {
            // Any rows in the Bios Password class handled here.

            if (string.Compare(className, "HPBIOS_BIOSPassword", StringComparison.Ordinal) != 0 ||
                string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Password-class rows other than the setup password are consumed without adding
            // anything, because the method still returns true.
            if (TRBIOSSettings.IsSetupPassword(name))
            {
                // Pull data for UI and create a new row in UI DataTable.
                var row = NewRow(dt);
                // Only the exact text "1" counts as set. Values such as "true" or " 1" count as
                // not set.
                IsBIOSSetupPasswordSet = (value == BOOL_STR_TRUE);
                Logger.Default.Verbose($"Setup Bios Passwords check: No WMI data, XML value='{value}', IsBIOSSetupPasswordSet={IsBIOSSetupPasswordSet}");
                row[COL_NAME] = name;
                row[COL_STATE] = IsBIOSSetupPasswordSet ? Strings.SET : Strings.NOT_SET;
                // StateBase holds the expected state, Set, for comparison with State.
                row[COL_STATE_BASE] = Strings.SET;

                if (!IsBIOSSetupPasswordSet)
                {
                    row["CompareResultType"] = CompareResultType.FromKnowledgeBase;
                    row["Recommendation"] = RecommendationType.still_set_at_reference;
                    row["RecommendationComments"] = Strings.BIOS_SETUP_PASSWORD_NOT_SET_COMMENTS;
                }
                else
                {
                    row["CompareResultType"] = CompareResultType.BothSame;
                    row["Recommendation"] = RecommendationType.Init;
                    row["RecommendationComments"] = string.Empty;
                }

                // Availability means only that a setup password row was present, whether or not a
                // password is set.
                IsBIOSSetupPasswordAvailable = true;
            
                // Add row to the UI datatable.
                dt.Rows.Add(row);

                // Pull the same data for the summary and create a row in summary datatable.
                row = DT.NewRow();
                // Each detail row gets a matching summary row in DT under the BIOS category.
                row[COL_CATEGORY] = Strings.BIOS;
                row[COL_NAME] = name;
                row[COL_STATE] = IsBIOSSetupPasswordSet ? Strings.SET : Strings.NOT_SET;
                row[COL_STATUS] = string.Empty;

                // Add row to the summary result datatable.
                DT.Rows.Add(row);
            }          
            return true;
        }

        /// <summary>
        /// Handle BIOS Secure Platform Management (e.g. BEAM)
        /// </summary>
        /// <param name="dt">Result datatable</param>
        /// <param name="path">The path</param>
        /// <param name="name">The name</param>
        /// <param name="value">The value</param>
        /// <returns><see langword="true"/> if it was handled; otherwise <see langword="false" /></returns>
        private bool HandleBiosSecurePlatformManagement(DataTable dt, string path, string name, string value)
        {
            // Every row whose path contains the Secure Platform Management text is consumed, even
            // when its name is unknown. The path match is case-insensitive.
            if (string.IsNullOrEmpty(path) ||
                string.IsNullOrEmpty(value) ||
                path.IndexOf(TRBIOSSettings.SecurePlatformManagement, StringComparison.CurrentCultureIgnoreCase) < 0)
            {
                // This path is not not one that we care about.
                return false;
            }

            // If there is no name then we are done here.
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            // If it is the BEAM row then analyze it
            if (string.Compare(name, TRBIOSSettings.EnhancedBiosAuthenticationMode, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Values other than enable or disable leave IsBeamEnabled unchanged, so it can
                // remain null.
                if (string.Compare(value, TRBIOSSettings.ValueEnable, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    IsBeamEnabled = true;
                }
                else if (string.Compare(value, TRBIOSSettings.ValueDisable, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    IsBeamEnabled = false;
                }
            }
            else if (string.Compare(name, TRBIOSSettings.SecurePlatformManagementCurrentState, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The same applies here: an unrecognised value leaves the provisioning state as it
                // was, possibly null.
                if (string.Compare(value, TRBIOSSettings.ValueProvisioned, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    IsSecurePlatformManagementProvisioned = true;
                }
                else if (string.Compare(value, TRBIOSSettings.ValueNotProvisioned, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    IsSecurePlatformManagementProvisioned = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the security info table.
        /// The schema of this table is pretty different from other TR modules in this product (to be
        /// fair most of the functions here (TRSecurity) are quite different from the direct comparisons
        /// done elsewhere). That is because a lot of the security settings are handled differently for
        /// summary and details.
        /// </summary>
        /// <returns>DataTable.</returns>
        private DataTable CreateSecurityInfoTable()
        {
            // Summary table shared by all sections; rows are told apart by Category.
            DataTable securityInfoDT = new DataTable();

            DataColumn[] columns = new DataColumn[]
            {
                new DataColumn(COL_CATEGORY, typeof(string)),
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_STATE, typeof(string)),
                new DataColumn(COL_STATUS, typeof(string)),
            };

            securityInfoDT.Columns.AddRange(columns);

            return securityInfoDT;
        }

        /// <summary>
        /// Creates the results bios security table.
        /// </summary>
        /// <returns>DataTable.</returns>
        private DataTable CreateResultsBiosSecurityTable()
        {
            var columns = new DataColumn[]
            {
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_STATE, typeof(string)),
                new DataColumn(COL_STATE_BASE, typeof(string))
            };

            // Besides these columns the base helper adds the value and compare-result columns.
            // AddToBiosSecurityTable writes CompareResultType, Recommendation and
            // RecommendationComments into them.
            return this.CreateResultsTable(columns, expectValueColumn: true, expectCompareResultColumn: true);
        }

        #endregion Security info - Bios Security

        #region Security info - Firewall

        /// <summary>
        /// Gets the firewall info from the report.
        /// </summary>
        /// <param name="xml">the report</param>
        /// <param name="error">the error</param>
        private DataTable GetFirewallInfo(StreamReader xml, out string error)
        {
            // Same contract as the other section readers. On a load failure it returns null with
            // the message. It returns an empty table when the section is absent, and then
            // _FirewallInfoAvailable stays false.
            error = string.Empty;

            DataSet firewallDS;
            try
            {
                firewallDS = XmlHelper.LoadConfig(xml, XPATH_FIREWALL);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }

            DataView firewallDV = null;
            if ((firewallDS != null) && (firewallDS.Tables != null) && (firewallDS.Tables.Count > 0))
            {
                // The default sort names Name and State, so the report table must contain both
                // columns for the view to be built.
                firewallDV = new DataView(firewallDS.Tables[0], string.Empty, DEFAULT_DATA_SORT, DataViewRowState.CurrentRows);
            }

            DataTable dtResult = this.CreateResultsFirewallTable();
            if (firewallDV != null)
            {
                _FirewallInfoAvailable = true;
                for (int i = 0; i < firewallDV.Count; i++)
                {
                    AddToFirewallTable(dtResult, firewallDV[i].Row);
                }
            }

            return dtResult;
        }

        private void AddToFirewallTable(DataTable dt, DataRow drFromXML)
        {
            DataRow dr = dt.NewRow();

            dr[COL_NAME] = drFromXML[COL_NAME];

            string state = drFromXML[COL_STATE].ToString();

            // Known report states are mapped to localized text. Any other value is kept as it
            // appears in the report, so the On filter in GetSummary will not match it.
            if (state == STR_ON)
            {
                state = Strings.ON;
            }
            else if (state == STR_OFF)
            {
                state = Strings.OFF;
            }
            else if (state == STR_SNOOZED)
            {
                state = Strings.SNOOZED;
            }
            else if (state == STR_EXPIRED)
            {
                state = Strings.EXPIRED;
            }
            dr[COL_STATE] = state;

            dt.Rows.Add(dr);

            // The summary row repeats the localized state. The firewall has no status, so an empty
            // string is stored.
            dr = DT.NewRow();
            dr[COL_CATEGORY] = Strings.FIREWALL;
            dr[COL_NAME] = drFromXML[COL_NAME];
            dr[COL_STATE] = state;
            dr[COL_STATUS] = string.Empty;

            DT.Rows.Add(dr);
        }


        /// <summary>
        /// Creates the results firewall table.
        /// </summary>
        /// <returns>DataTable.</returns>
        private DataTable CreateResultsFirewallTable()
        {
            DataTable dt = new DataTable();

            DataColumn[] columns = new DataColumn[]
            {
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_STATE, typeof(string)),
            };

            dt.Columns.AddRange(columns);

            return dt;
        }
        #endregion Security info - Firewall

        #region Security info - Antivirus

        /// <summary>
        /// Gets the anti virus info from the report.
        /// </summary>
        /// <param name="xml">the report</param>
        /// <param name="error">the error</param>
        private DataTable GetAntiVirusInfo(StreamReader xml, out string error)
        {
            error = string.Empty;

            DataSet antivirusDS;
            try
            {
                antivirusDS = XmlHelper.LoadConfig(xml, XPATH_ANTIVIRUS);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }

            DataView antivirusDV = null;
            if ((antivirusDS != null) && (antivirusDS.Tables != null) && (antivirusDS.Tables.Count > 0))
            {
                antivirusDV = new DataView(antivirusDS.Tables[0], string.Empty, DEFAULT_DATA_SORT, DataViewRowState.CurrentRows);
            }

            DataTable dtResult = this.CreateResultsAntivirusTable();
            if (antivirusDV != null)
            {
                _AntiVirusInfoAvailable = true;
                for (int i = 0; i < antivirusDV.Count; i++)
                {
                    AddToAntiVirusTable(dtResult, antivirusDV[i].Row);
                }
            }

            return dtResult;
        }

        private void AddToAntiVirusTable(DataTable dt, DataRow drFromXML)
        {
            DataRow dr = dt.NewRow();

            dr[COL_NAME] = drFromXML[COL_NAME];

            string state = drFromXML[COL_STATE].ToString();

            if (state == STR_ON)
            {
                state = Strings.ON;
            }
            else if (state == STR_OFF)
            {
                state = Strings.OFF;
            }
            else if (state == STR_SNOOZED)
            {
                state = Strings.SNOOZED;
            }
            else if (state == STR_EXPIRED)
            {
                state = Strings.EXPIRED;
            }
            dr[COL_STATE] = state;

            // A missing Timestamp column throws, so antivirus report rows must have one, unlike
            // antispyware rows.
            string timestamp = drFromXML[COL_TIMESTAMP].ToString();
            dr[COL_TIMESTAMP] = timestamp;

            string status = drFromXML[COL_STATUS].ToString();

            // Unrecognised status values pass through unchanged. Only the exact "Up-to-date" and
            // "Out-of-date" are localized.
            if (status == STR_UPTODATE)
            {
                status = Strings.STATUS_UPTODATE;
            }
            else if (status == STR_OUTOFDATE)
            {
                status = Strings.STATUS_OUTOFDATE;
            }
            dr[COL_STATUS] = status;

            dt.Rows.Add(dr);

            dr = DT.NewRow();
            dr[COL_CATEGORY] = Strings.ANTI_VIRUS;
            dr[COL_NAME] = drFromXML[COL_NAME];
            dr[COL_STATE] = state;
            // Only the summary row merges the timestamp into the status, using the localized
            // format. The detail table keeps them in separate columns.
            if (!string.IsNullOrEmpty(timestamp))
            {
                status = string.Format(Strings.STATUS_AND_TIMESTAMP_FMT, status, timestamp);
            }
            dr[COL_STATUS] = status;

            DT.Rows.Add(dr);
        }

        /// <summary>
        /// Creates the results antivirus table.
        /// </summary>
        /// <returns>DataTable.</returns>
        private DataTable CreateResultsAntivirusTable()
        {
            DataTable dt = new DataTable();

            DataColumn[] columns = new DataColumn[]
            {
                    new DataColumn(COL_NAME, typeof(string)),
                    new DataColumn(COL_STATE, typeof(string)),
                    new DataColumn(COL_TIMESTAMP, typeof(string)),
                    new DataColumn(COL_STATUS, typeof(string)),
            };

            dt.Columns.AddRange(columns);

            return dt;
        }
        #endregion Security info - Antivirus

        #region Security info - Anti Spyware

        /// <summary>
        /// Gets the anti spyware info from the report.
        /// </summary>
        /// <param name="xml">the report</param>
        /// <param name="error">the error</param>
        private DataTable GetAntiSpywareInfo(StreamReader xml, out string error)
        {
            error = string.Empty;

            DataSet antispywareDS;
            try
            {
                antispywareDS = XmlHelper.LoadConfig(xml, XPATH_ANTISPYWARE);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }


            DataView antispywareDV = null;
            if ((antispywareDS != null) && (antispywareDS.Tables != null) && (antispywareDS.Tables.Count > 0))
            {
                antispywareDV = new DataView(antispywareDS.Tables[0], string.Empty, DEFAULT_DATA_SORT, DataViewRowState.CurrentRows);
            }

            DataTable dtResult = this.CreateResultsAntiSpywareTable();
            if (antispywareDV != null)
            {
                _AntiSpywareInfoAvailable = true;
                for (int i = 0; i < antispywareDV.Count; i++)
                {
                    AddToAntiSpywareTable(dtResult, antispywareDV[i].Row);
                }
            }

            return dtResult;
        }

        private void AddToAntiSpywareTable(DataTable dt, DataRow drFromXML)
        {
            DataRow dr = dt.NewRow();

            dr[COL_NAME] = drFromXML[COL_NAME];

            string state = drFromXML[COL_STATE].ToString();

            if (state == STR_ON)
            {
                state = Strings.ON;
            }
            else if (state == STR_OFF)
            {
                state = Strings.OFF;
            }
            else if (state == STR_SNOOZED)
            {
                state = Strings.SNOOZED;
            }
            else if (state == STR_EXPIRED)
            {
                state = Strings.EXPIRED;
            }
            dr[COL_STATE] = state;

            // Antispyware rows carry no timestamp. The summary row gets the status alone.
            string status = drFromXML[COL_STATUS].ToString();

            if (status == STR_UPTODATE)
            {
                status = Strings.STATUS_UPTODATE;
            }
            else if (status == STR_OUTOFDATE)
            {
                status = Strings.STATUS_OUTOFDATE;
            }
            dr[COL_STATUS] = status;

            dt.Rows.Add(dr);

            dr = DT.NewRow();
            dr[COL_CATEGORY] = Strings.ANTI_SPYWARE;
            dr[COL_NAME] = drFromXML[COL_NAME];
            dr[COL_STATE] = state;
            dr[COL_STATUS] = status;

            DT.Rows.Add(dr);
        }


        /// <summary>
        /// Creates the results anti spyware table.
        /// </summary>
        /// <returns>DataTable.</returns>
        private DataTable CreateResultsAntiSpywareTable()
        {
            DataTable dt = new DataTable();

            DataColumn[] columns = new DataColumn[]
            {
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_STATE, typeof(string)),
                new DataColumn(COL_STATUS, typeof(string)),
            };

            dt.Columns.AddRange(columns);

            return dt;
        }
        #endregion Security info - Anti Spyware

        #region BIOS Security property accessors.

        /// <summary>
        /// Gets the bios update credential policy read from the last report.
        /// </summary>
        /// <value>The bios update credential policy.</value>
        public BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy BiosUpdateCredentialPolicy { get; private set; }

        /// <summary>
        /// Gets the bios update credential policy from the last parsed BIOS settings.
        /// </summary>
        /// <returns>The policy, or NotPresent when the setting is missing.</returns>
        private BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy GetBiosUpdateCredentialPolicy()
        {
            // With no parsed BIOS settings the policy is NotPresent, the same as when the setting
            // is simply missing.
            if (_lastParsedBiosSettingsDataView == null)
            {
                return BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy.NotPresent;
            }

            for (int i = 0; i < _lastParsedBiosSettingsDataView.Count; i++)
            {
                var row  = _lastParsedBiosSettingsDataView[i].Row;
                // Null-safe so a row without a name is skipped rather than throwing.
                var name = row[COL_NAME]?.ToString() ?? string.Empty;
                // The first matching row wins, and the name match is case-insensitive.
                if (name.Equals("BIOS Update Credential Policy", StringComparison.OrdinalIgnoreCase))
                {
                    return BiosCredentialPolicyHelper.ParsePolicyValue(row["Value"]?.ToString() ?? string.Empty);
                }
            }

            return BiosCredentialPolicyHelper.BiosUpdateCredentialPolicy.NotPresent;
        }

        #endregion BIOS Security property accessors.

        #region Certificates

        public DataTable DTCertificates
        {
            get
            {
                return _Certificates.DT;
            }
        }

        /// <summary>
        /// Delegates to the certificate comparer; the row must come from DTCertificates.
        /// </summary>
        public bool IsBadCertificate(DataRowView row)
        {
            return _Certificates.IsBadCertificate(row);
        }

        #endregion Certificates

        #region Helper methods
        /// <summary>
        /// Returns whether the current value matches the expected value. This routine consider additional information that might be
        /// in the current value; for example: the current value could be a bitocks license with a trailing asterisk and extra info.
        /// </summary>
        /// <param name="value">the current value</param>
        /// <param name="expectedValue">the expected value</param>
        /// <returns><see langword="true"/> if the text matches the expected value; otherwise <see langword="false" />.</returns>
        private bool DoesCurrentValueMatchExpected(string value, string expectedValue)
        {
            // An empty value or empty expected value never matches, even when both are empty.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(expectedValue))
            {
                return false;
            }
            else
            {
                // This matches either the whole trimmed text or the expected text preceded by an
                // asterisk anywhere in the value, case-insensitively. Example: expected "Enable"
                // matches "Enable", " enable " and "Enable *Enable".
                return value.Trim().Equals(expectedValue.Trim(), StringComparison.CurrentCultureIgnoreCase) ||
                       value.Trim().Contains("*" + expectedValue.Trim(), StringComparison.CurrentCultureIgnoreCase);
            }
        }
        #endregion Helper methods

        /// <summary>
        /// Reads the BIOS security data.
        /// </summary>
        internal void ReadBIOSSecurityData()
        {
            // This reads the settings live from the local machine through WMI instead of from a
            // report. Connect throws if the namespace is not available, and nothing here catches
            // it.
            var scope = new ManagementScope(@"\\.\root\IXVEVO\InstrumentedBIOS");
            scope.Connect();
            var query = new ObjectQuery("SELECT * FROM HP_BIOSSetting");
            var biosSearcher = new ManagementObjectSearcher(scope, query);
            // Only availability is reset. IsBIOSSetupPasswordSet, IsBeamEnabled,
            // IsSecurePlatformManagementProvisioned and IsLockBiosVersion keep their earlier
            // values when the matching setting is absent.
            IsBIOSSetupPasswordAvailable = false;

	        foreach (ManagementObject settingObject in biosSearcher.Get())
	        {
		        var name1 = settingObject[COL_NAME] as string;
		        if (name1 != null && name1.Equals(WMI_SETUP_PASSWORD, StringComparison.CurrentCultureIgnoreCase))
		        {
                    Logger.Default.Verbose($"--- IsSet {settingObject["IsSet"]}");
                    // IsSet counts as set only when WMI returns an unsigned integer equal to 1. A
                    // null or any other type gives false.
                    IsBIOSSetupPasswordSet = settingObject["IsSet"] is uint isSet
                        ? isSet == 1
                        : false;
                    IsBIOSSetupPasswordAvailable = true;
		        }
		        else
		        {
			        var name2 = settingObject[COL_NAME] as string;
			        if (name2 != null && name2.Equals("Enhanced BIOS Authentication Mode", StringComparison.CurrentCultureIgnoreCase))
			        {
				        var value = settingObject["Value"] as string;
				        // A null or non-matching value gives false rather than null. This differs
				        // from report parsing, where an unrecognised value leaves the state
				        // unchanged.
				        IsBeamEnabled = value != null && DoesCurrentValueMatchExpected(value, "Enable");
			        }
			        else
			        {
				        var name3 = settingObject[COL_NAME] as string;
				        if (name3 != null && name3.Equals("Secure Platform Management Current State", StringComparison.CurrentCultureIgnoreCase))
				        {
					        var value = settingObject["Value"] as string;
					        IsSecurePlatformManagementProvisioned = value != null && DoesCurrentValueMatchExpected(value, "Provisioned");
				        }
				        else
				        {
					        var name4 = settingObject[COL_NAME] as string;
					        if (name4 != null && name4.Equals("Lock BIOS Version", StringComparison.CurrentCultureIgnoreCase))
					        {
						        var value = settingObject["Value"] as string;
                                IsLockBiosVersion = value != null && DoesCurrentValueMatchExpected(value, "Enable");
					        }
				        }
			        }
		        }
	        }
        }
        #endregion Methods
    }
}
