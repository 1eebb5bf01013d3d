/*
 * Reads update-policy settings from the HKLM policy registry tree, checks them strictly against
 * fixed name and value sets, and copies the result into the application's Settings. Load first
 * asks IsPolicyModeEnabled whether any section holds data. If none does, it returns an empty
 * HpiaConfig and changes nothing. Otherwise it reads the Network, Behavior and Selection sections
 * in turn, filling an HpiaConfig through ReadString, ReadDword and the Validate helpers, which
 * throw InvalidOperationException on an unknown name, a wrong type or a disallowed value. After
 * cross-checking Category against SubCategory, Load writes the config into
 * Properties.Settings.Default and AppParam through ApplyConfigToSettings. An
 * InvalidOperationException aborts the load: it is logged, shown in a dialog unless UIBehavior is
 * Silent, and the application is asked to shut down with the invalid-parameters exit code.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Every member is static except the nested HpiaConfig data class, and the lookup sets below
    /// are only read after type initialization, so the class keeps no per-call state of its own.
    /// </summary>
    internal class HpiaPolicyConfiguration
    {
        // Root policy path under HKLM
        private const string CTX_BASE_PATH = @"SOFTWARE\Policies\IXVEVO\IXVEVO Update";

        // Sections (child keys) per HPIA policy spec
        private const string CTX_HP_UPDATE = "IXVEVO Update";
        private const string CTX_NETWORK = "Network";
        private const string CTX_BEHAVIOR = "Behavior";
        private const string CTX_SELECTION = "Selection";
        private const string CTX_CATEGORY = "Category";
        private const string CTX_SUBCATEGORY = "SubCategory";
        private const string CTX_SEVERITY = "Severity";

        // Display-only constants (not persisted in policy)
        private const string DISPLAY_NONE = "None";

        // Proxy-related policy values
        private const string PROXY_URL = "ProxyURL";
        private const string PROXY_PORT = "ProxyPort";
        private const string PROXY_USER = "ProxyUser";
        private const string PROXY_PASSWORD = "ProxyPassword";
        private const string PROXY_PAC = "ProxyPACFileURL";

        // [Behavior] section values
        private const string ACTION = "Action";
        private const string DEBUG = "Debug";
        private const string FORCE = "Force";
        private const string NO_VERSION_CHECK = "NoVersionCheck";
        private const string LOG_FOLDER = "LogFolder";
        private const string OFFLINE_MODE = "OfflineMode";
        private const string OPERATION = "Operation";
        private const string REPORT_FOLDER = "ReportFolder";
        private const string UI_BEHAVIOR = "UIBehavior";
        private const string SP_DOWNLOAD_FOLDER = "SoftPaqDownloadFolder";
        private const string SP_DOWNLOAD_OPTION = "SoftPaqDownloadFolderOption";
        private const string SP_EXTRACT_FOLDER = "SoftPaqExtractFolder";
        private const string SP_EXTRACT_OPTION = "SoftPaqExtractFolderOption";
        private const string SP_LIST_FILE = "SoftPaqListFile";
        private const string MAX_DOWNLOAD = "MaxDownloadNumber";

        // [Selection\Category] section values
        private const string BIOS = "BIOS";
        private const string DRIVERS = "Drivers";
        private const string SOFTWARE = "Software";
        private const string FIRMWARE = "Firmware";
        private const string ACCESSORIES = "Accessories";

        // [Selection\SubCategory] section values
        private const string GRAPHICS = "Graphics";
        private const string CHIPSET = "Chipset";
        private const string AUDIO = "Audio";
        private const string INPUT_DEVICES = "Input Devices";
        private const string ENABLING = "Enabling";
        private const string NETWORK_SUB = "Network";
        private const string STORAGE = "Storage";
        private const string CONTROLLER = "Controller";

        // [Selection\Severity] section values  
        private const string CRITICAL = "Critical";
        private const string RECOMMENDED = "Recommended";
        private const string ROUTINE = "Routine";

        // Allowed token sets (per HPIA policy spec)
        private static readonly HashSet<string> AllowedRootSubKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            CTX_NETWORK, CTX_BEHAVIOR, CTX_SELECTION
        };

        /// <summary>
        /// This set is empty, so any value placed directly on the root policy key makes Load throw.
        /// </summary>
        private static readonly HashSet<string> AllowedRootValues = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            // none
        };

        private static readonly HashSet<string> AllowedBehaviorKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ACTION, DEBUG, FORCE, NO_VERSION_CHECK, LOG_FOLDER, OFFLINE_MODE, OPERATION, REPORT_FOLDER, UI_BEHAVIOR,
            SP_DOWNLOAD_FOLDER, SP_DOWNLOAD_OPTION, SP_EXTRACT_FOLDER, SP_EXTRACT_OPTION, SP_LIST_FILE, MAX_DOWNLOAD
        };

        private static readonly HashSet<string> AllowedSelectionKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            CTX_CATEGORY, CTX_SUBCATEGORY, CTX_SEVERITY
        };

        private static readonly HashSet<string> AllowedCategoryKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            BIOS, DRIVERS, SOFTWARE, FIRMWARE, ACCESSORIES
        };

        private static readonly HashSet<string> AllowedSubCategoryKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            GRAPHICS, CHIPSET, AUDIO, INPUT_DEVICES, ENABLING, NETWORK_SUB, STORAGE, CONTROLLER
        };

        private static readonly HashSet<string> AllowedSeverityKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            CRITICAL, RECOMMENDED, ROUTINE
        };

        private static readonly HashSet<string> AllowedNetworkKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            PROXY_URL, PROXY_PORT, PROXY_USER, PROXY_PASSWORD, PROXY_PAC
        };

        /// <summary>
        /// ValidateString matches these tokens case-insensitively but returns the registry's own
        /// spelling, so "install" is stored as "install" and not as "Install".
        /// </summary>
        private static readonly HashSet<string> AllowedActions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ACTION_LIST, ACTION_DOWNLOAD, ACTION_EXTRACT, ACTION_INSTALL
        };

        private static readonly HashSet<string> AllowedOperations = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            OP_ANALYZE, OP_DOWNLOAD_SOFTPAQS
        };

        private static readonly HashSet<string> AllowedUIBehavior = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            UI_SILENT, UI_INTERACTIVE
        };

        /// <summary>
        /// ValidateDword throws for any DWORD outside these sets. For example, Debug=2 fails
        /// against {0, 1}, while SoftPaqExtractFolderOption=2 passes against {0, 1, 2}.
        /// </summary>
        private static readonly HashSet<int> AllowedBinary = new HashSet<int> { 0, 1 };
        private static readonly HashSet<int> AllowedExtractFolderOption = new HashSet<int> { 0, 1, 2 };

        // policy value tokens
        private const string ACTION_LIST = "List";
        private const string ACTION_DOWNLOAD = "Download";
        private const string ACTION_EXTRACT = "Extract";
        private const string ACTION_INSTALL = "Install";

        private const string OP_ANALYZE = "Analyze";
        private const string OP_DOWNLOAD_SOFTPAQS = "DownloadSoftPaqs";

        private const string UI_SILENT = "Silent";
        private const string UI_INTERACTIVE = "Interactive";

        // Defaults (for missing policy values)
        private const string DefaultAction = ACTION_LIST;
        private const int DefaultDebug = 0;
        private const int DefaultForce = 0;
        private const int DefaultNoVersionCheck = 0;
        private const int DefaultCategory = 0;
        private const int DefaultSubcategory = 0;
        private const int DefaultSeverity = 0;
        private const string DefaultOperation = OP_ANALYZE;
        private const string DefaultUIBehavior = UI_INTERACTIVE;
        private const int DefaultSoftPaqDownloadFolderOption = 0;
        private const int DefaultSoftPaqExtractFolderOption = 0;
        private const int DefaultMaxDownloadNumber = 1;

        /// <summary>
        /// Returns true if any subkey under HKLM\SOFTWARE\Policies\IXVEVO\IXVEVO Update
        /// holds values or subkeys of its own.
        /// </summary>
        public static bool IsPolicyModeEnabled()
        {
            // OpenSubKey opens read-only and yields null when the path does not exist, which
            // counts as "no policy".
            using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(CTX_BASE_PATH))
            {
                if (baseKey == null)
                {
                    return false;
                }

                // If the root key has any subkeys, treat as policy present
                // (subkeys: Network, Behavior, Selection)
                return baseKey.GetSubKeyNames().Any(sub =>
                {
                    // Each child is opened and disposed inside the lambda, and Any stops at the
                    // first non-empty child. A root that holds only values, or whose subkeys are
                    // all empty, therefore reports no policy.
                    using (RegistryKey child = baseKey.OpenSubKey(sub))
                    {
                        return child != null && (child.GetValueNames().Length > 0 || child.GetSubKeyNames().Length > 0);
                    }
                });
            }
        }

        /// <summary>
        /// Load IXVEVO policy configuration from registry.
        /// Returns empty configuration if policy not present or when not running in policy mode.
        /// </summary>
        public static HpiaConfig Load()
        {
            // With no policy data, the fresh HpiaConfig has null strings, zero ints (including
            // MaxDownloadNumber) and empty dictionaries, and Settings stay untouched.
            bool policyMode = IsPolicyModeEnabled();

            if (!policyMode)
            {
                return new HpiaConfig();
            }

            var config = new HpiaConfig();

            // Determine if we're in Silent mode to suppress error dialogs
            bool isUIInteractive = true;
            // UIBehavior is read raw here, before the strict pass, because that pass can throw
            // before it reaches Behavior and the catch below must still know whether a dialog may
            // be shown. Only a case-insensitive "Silent" suppresses the dialog. A missing,
            // non-string or invalid value such as "Quiet" counts as interactive, and so does any
            // read failure.
            try
            {
                using (RegistryKey behaviorKey = Registry.LocalMachine.OpenSubKey(CTX_BASE_PATH + @"\" + CTX_BEHAVIOR))
                {
                    string uiBehavior = behaviorKey?.GetValue(UI_BEHAVIOR) as string ?? UI_INTERACTIVE;
                    isUIInteractive = !uiBehavior.Equals(UI_SILENT, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch
            {
                isUIInteractive = true; // Default to showing dialogs
            }

            try
            {
                // Everything in this try shares one failure path: an InvalidOperationException
                // from validation, a type check or URL parsing abandons the partly filled config.
                // Other exception types are not caught here and reach the caller. A missing
                // section yields a null key through ?., and every helper treats a null key as an
                // empty section.
                using (RegistryKey hpupdate = Registry.LocalMachine.OpenSubKey(CTX_BASE_PATH))
                {
                    // Strict validation (H–9)
                    ValidateNoUnknownValues(hpupdate, AllowedRootValues, CTX_HP_UPDATE); // typically none
                    ValidateNoUnknownSubKeys(hpupdate, AllowedRootSubKeys, CTX_HP_UPDATE);

                    // [Network]
                    using (RegistryKey network = hpupdate?.OpenSubKey(CTX_NETWORK))
                    {
                        ValidateNoUnknownValues(network, AllowedNetworkKeys, CTX_NETWORK);
                        // ReadString already maps a missing or non-string value to string.Empty,
                        // so GetValue's fallback is never reached for these calls and absent proxy
                        // values end up empty.
                        config.ProxyURL = GetValue(() => ReadString(network, PROXY_URL), string.Empty);
                        config.ProxyUser = GetValue(() => ReadString(network, PROXY_USER), string.Empty);
                        config.ProxyPassword = GetValue(() => ReadString(network, PROXY_PASSWORD), string.Empty);
                        config.ProxyPACFileURL = GetValue(() => ReadString(network, PROXY_PAC), string.Empty);

                        // Derive domain/port from ProxyURL if present; an explicit ProxyPort overrides the URL's port
                        config.ProxyDomain = string.Empty;
                        config.ProxyPort = string.Empty;
                        string explicitPort = GetValue(() => ReadString(network, PROXY_PORT), string.Empty);

                        if (!string.IsNullOrEmpty(config.ProxyURL))
                        {
                            try
                            {
                                Uri u = new Uri(config.ProxyURL.Contains("://") ? config.ProxyURL : "http://" + config.ProxyURL);
                                config.ProxyDomain = u.Host;
                                config.ProxyPort = !string.IsNullOrEmpty(explicitPort) ? explicitPort : u.Port.ToString();
                            }
                            catch
                            {
                                // Any parse failure, such as a UriFormatException, is converted to
                                // InvalidOperationException so that the outer catch handles it
                                // like every other policy error.
                                throw new InvalidOperationException($"Invalid ProxyURL registry value: '{config.ProxyURL}'. Must be a well-formed URL.");
                            }
                        }
                    }

                    // [Behavior]
                    using (RegistryKey behaviorKey = hpupdate?.OpenSubKey(CTX_BEHAVIOR))
                    {
                        ValidateNoUnknownValues(behaviorKey, AllowedBehaviorKeys, CTX_BEHAVIOR);

                        // Apply presence-only semantics with safe defaults; strict validation only when present
                        config.Action = ValidateString(
                            GetValue(() => ReadString(behaviorKey, ACTION), DefaultAction),
                            AllowedActions, DefaultAction, "Behavior.Action");

                        // ReadDword returns null for a missing value, so ?? supplies the default
                        // before the membership check. A present value of 2 throws, and a
                        // non-DWORD type throws inside ReadDword.
                        config.Debug = ValidateDword(
                            ReadDword(behaviorKey, DEBUG) ?? DefaultDebug,
                            AllowedBinary, DefaultDebug, "Behavior.Debug");

                        config.Force = ValidateDword(
                            ReadDword(behaviorKey, FORCE) ?? DefaultForce,
                            AllowedBinary, DefaultForce, "Behavior.Force");

                        config.NoVersionCheck = ValidateDword(
                            ReadDword(behaviorKey, NO_VERSION_CHECK) ?? DefaultNoVersionCheck,
                            AllowedBinary, DefaultNoVersionCheck, "Behavior.NoVersionCheck");

                        // Folder and path strings are taken as they are, with no check beyond
                        // type. A non-string value reads as empty.
                        config.LogFolder = GetValue(() => ReadString(behaviorKey, LOG_FOLDER), string.Empty);
                        config.OfflineMode = GetValue(() => ReadString(behaviorKey, OFFLINE_MODE), string.Empty);

                        config.Operation = ValidateString(
                            GetValue(() => ReadString(behaviorKey, OPERATION), DefaultOperation),
                            AllowedOperations, DefaultOperation, "Behavior.Operation");

                        config.ReportFolder = GetValue(() => ReadString(behaviorKey, REPORT_FOLDER), string.Empty);

                        config.UIBehavior = ValidateString(
                            GetValue(() => ReadString(behaviorKey, UI_BEHAVIOR), DefaultUIBehavior),
                            AllowedUIBehavior, DefaultUIBehavior, "Behavior.UIBehavior");

                        config.SoftPaqDownloadFolder = GetValue(() => ReadString(behaviorKey, SP_DOWNLOAD_FOLDER), string.Empty);
                        // The download folder option accepts only 0 and 1, while the extract
                        // option below also accepts 2.
                        config.SoftPaqDownloadFolderOption = ValidateDword(
                            ReadDword(behaviorKey, SP_DOWNLOAD_OPTION) ?? DefaultSoftPaqDownloadFolderOption,
                            AllowedBinary, DefaultSoftPaqDownloadFolderOption, "Behavior.SoftPaqDownloadFolderOption");

                        config.SoftPaqExtractFolder = GetValue(() => ReadString(behaviorKey, SP_EXTRACT_FOLDER), string.Empty);
                        config.SoftPaqExtractFolderOption = ValidateDword(
                            ReadDword(behaviorKey, SP_EXTRACT_OPTION) ?? DefaultSoftPaqExtractFolderOption,
                            AllowedExtractFolderOption, DefaultSoftPaqExtractFolderOption, "Behavior.SoftPaqExtractFolderOption");

                        config.SoftPaqListFile = GetValue(() => ReadString(behaviorKey, SP_LIST_FILE), string.Empty);

                        // Cap to 1..5
                        int capRaw = ReadDword(behaviorKey, MAX_DOWNLOAD) ?? DefaultMaxDownloadNumber;
                        // MaxDownloadNumber is the one numeric value that does not throw when out
                        // of range. For example, 0 or 7 become 1, while 3 is kept. A value of the
                        // wrong registry type still throws in ReadDword.
                        if (capRaw < 1 || capRaw > 5)
                        {
                            capRaw = DefaultMaxDownloadNumber;
                        }
                        config.MaxDownloadNumber = capRaw;
                    }

                    // [Selection]
                    using (RegistryKey selection = hpupdate?.OpenSubKey(CTX_SELECTION))
                    {
                        // On Selection only the subkey names are checked. Each of the three child
                        // sections is optional and is read only when it exists and holds data.
                        ValidateNoUnknownSubKeys(selection, AllowedSelectionKeys, CTX_SELECTION);

                        // Selection is OPTIONAL: validate only if present
                        using (RegistryKey categoryKey = selection?.OpenSubKey(CTX_CATEGORY))
                        {
                            if (categoryKey != null)
                            {
                                // If the key exists but has no defined entries, treat as not specified (no validation)
                                if (HasAnyDefinedValues(categoryKey))
                                {
                                    ValidateNoUnknownValues(categoryKey, AllowedCategoryKeys, "Selection.Category");
                                    config.Category[BIOS] = ValidateDword(ReadDword(categoryKey, BIOS) ?? DefaultCategory, AllowedBinary, DefaultCategory, "Selection.Category.BIOS");
                                    config.Category[DRIVERS] = ValidateDword(ReadDword(categoryKey, DRIVERS) ?? DefaultCategory, AllowedBinary, DefaultCategory, "Selection.Category.Drivers");
                                    config.Category[SOFTWARE] = ValidateDword(ReadDword(categoryKey, SOFTWARE) ?? DefaultCategory, AllowedBinary, DefaultCategory, "Selection.Category.Software");
                                    config.Category[FIRMWARE] = ValidateDword(ReadDword(categoryKey, FIRMWARE) ?? DefaultCategory, AllowedBinary, DefaultCategory, "Selection.Category.Firmware");
                                    config.Category[ACCESSORIES] = ValidateDword(ReadDword(categoryKey, ACCESSORIES) ?? DefaultCategory, AllowedBinary, DefaultCategory, "Selection.Category.Accessories");
                                }
                                // else: leave empty → treated as “not specified”
                            }
                            // else: no Category key → leave empty → treated as “not specified”
                        }

                        using (RegistryKey subCategoryKey = selection?.OpenSubKey(CTX_SUBCATEGORY))
                        {
                            if (subCategoryKey != null)
                            {
                                // Same all-or-nothing fill as Category, here with eight entries. A
                                // SubCategory key with only Audio=1 still produces Audio=1 and
                                // seven zeros.
                                if (HasAnyDefinedValues(subCategoryKey))
                                {
                                    ValidateNoUnknownValues(subCategoryKey, AllowedSubCategoryKeys, "Selection.SubCategory");
                                    config.SubCategory[GRAPHICS] = ValidateDword(ReadDword(subCategoryKey, GRAPHICS) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Graphics");
                                    config.SubCategory[CHIPSET] = ValidateDword(ReadDword(subCategoryKey, CHIPSET) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Chipset");
                                    config.SubCategory[AUDIO] = ValidateDword(ReadDword(subCategoryKey, AUDIO) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Audio");
                                    config.SubCategory[INPUT_DEVICES] = ValidateDword(ReadDword(subCategoryKey, INPUT_DEVICES) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Input Devices");
                                    config.SubCategory[ENABLING] = ValidateDword(ReadDword(subCategoryKey, ENABLING) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Enabling");
                                    config.SubCategory[NETWORK_SUB] = ValidateDword(ReadDword(subCategoryKey, NETWORK_SUB) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Network");
                                    config.SubCategory[STORAGE] = ValidateDword(ReadDword(subCategoryKey, STORAGE) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Storage");
                                    config.SubCategory[CONTROLLER] = ValidateDword(ReadDword(subCategoryKey, CONTROLLER) ?? DefaultSubcategory, AllowedBinary, DefaultSubcategory, "Selection.SubCategory.Controller");
                                }
                            }
                        }

                        using (RegistryKey severityKey = selection?.OpenSubKey(CTX_SEVERITY))
                        {
                            if (severityKey != null)
                            {
                                // Same all-or-nothing fill with three entries.
                                // ApplyConfigToSettings writes this dictionary to the Selection
                                // setting.
                                if (HasAnyDefinedValues(severityKey))
                                {
                                    ValidateNoUnknownValues(severityKey, AllowedSeverityKeys, "Selection.Severity");
                                    config.Severity[CRITICAL] = ValidateDword(ReadDword(severityKey, CRITICAL) ?? DefaultSeverity, AllowedBinary, DefaultSeverity, "Selection.Severity.Critical");
                                    config.Severity[RECOMMENDED] = ValidateDword(ReadDword(severityKey, RECOMMENDED) ?? DefaultSeverity, AllowedBinary, DefaultSeverity, "Selection.Severity.Recommended");
                                    config.Severity[ROUTINE] = ValidateDword(ReadDword(severityKey, ROUTINE) ?? DefaultSeverity, AllowedBinary, DefaultSeverity, "Selection.Severity.Routine");
                                }
                            }
                        }
                    }

                    // Compatibility fallback: LogFolder falls back to ReportFolder if not explicitly provided
                    if (string.IsNullOrEmpty(config.LogFolder))
                    {
                        // This runs before ApplyConfigToSettings, so a policy that sets only
                        // ReportFolder also gets that folder as LogFolder, and logging is switched
                        // on.
                        config.LogFolder = config.ReportFolder ?? string.Empty;
                    }

                    // Category/SubCategory combination validation (after all values are read)
                    ValidateCategorySubCategoryCombination(config, isUIInteractive);

                    // If we got here and we are in policy mode, apply into user settings for CLI validation
                    if (policyMode)
                    {
                        // Settings are written only after every check above has passed, so a
                        // rejected policy leaves Settings as they were.
                        ApplyConfigToSettings(config);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Policy configuration error - log and shutdown immediately
                Logger.Default?.WriteLine($"Registry policy configuration error: {ex.Message}");

                // Only show error dialog in interactive mode
                if (isUIInteractive)
                {
                    // The dialog text embeds the exception message through a resource format
                    // string, and the title comes from resources.
                    PopupMsg.Show(
                        string.Format(Resources.Strings.ERR_POLICY_CONFIG_MESSAGE, ex.Message),
                        Resources.Strings.ERR_POLICY_CONFIG_TITLE,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error,
                        TR.ExitCodeType.InvalidParameters);
                }

                // Shutdown is requested with the InvalidParameters exit code. When no WPF
                // Application exists, Current is null, nothing is shut down, and the caller just
                // receives the empty config.
                System.Windows.Application.Current?.Shutdown((int)TR.ExitCodeType.InvalidParameters);

                return new HpiaConfig(); // Return empty config (but app should be shutting down)
            }

            return config;
        }

        #region Helpers

        /// <summary>
        /// Returns true if the given key has at least one defined value (not null).
        /// </summary>
        private static bool HasAnyDefinedValues(RegistryKey key)
        {
            // A null key counts as having no defined values, just like a key with no value names.
            if (key == null)
            {
                return false;
            }

            var names = key.GetValueNames();
            if (names == null || names.Length == 0)
            {
                return false;
            }

            foreach (var name in names)
            {
                // Stops at the first value whose read returns a non-null object.
                if (key.GetValue(name) != null)
                {
                    return true;
                }
            }

            return false;
        }

        // evaluates the supplied registry getter once; falls back to default if the
        // getter returns null.
        private static T GetValue<T>(Func<T> registryGetter, T def)
        {
            // The getter runs exactly once. Only null triggers the default, so an empty string
            // passes through unchanged.
            T v = registryGetter();
            return (v != null) ? v : def;
        }

        // Validation of unknown names  (H–9)
        private static void ValidateNoUnknownValues(RegistryKey key, HashSet<string> allowedNames, string context)
        {
            // A missing section is allowed. Inside an existing key, the first name not in the set
            // throws, and the message names both the value and the section label.
            if (key == null)
            {
                return;
            }

            var names = key.GetValueNames() ?? Array.Empty<string>();
            foreach (var name in names)
            {
                if (!allowedNames.Contains(name))
                {
                    throw new InvalidOperationException($"Unknown registry value '{name}' in {context}");
                }
            }
        }

        /// <summary>
        /// Same rule as ValidateNoUnknownValues, applied to child key names. A missing key is
        /// accepted, and the first unknown subkey throws.
        /// </summary>
        private static void ValidateNoUnknownSubKeys(RegistryKey key, HashSet<string> allowedSubKeys, string context)
        {
            if (key == null)
            {
                return;
            }

            var subKeys = key.GetSubKeyNames() ?? Array.Empty<string>();
            foreach (var sub in subKeys)
            {
                if (!allowedSubKeys.Contains(sub))
                {
                    throw new InvalidOperationException($"Unknown registry subkey '{sub}' in {context}");
                }
            }
        }

        /// <summary>
        /// Non-string types, such as a DWORD or a multi-string stored under a path name, read as
        /// empty instead of throwing. Expandable strings come back with environment variables
        /// expanded, as GetValue does by default.
        /// </summary>
        private static string ReadString(RegistryKey key, string valueName)
        {
            return key?.GetValue(valueName) as string ?? string.Empty;
        }

        private static int? ReadDword(RegistryKey key, string valueName)
        {
            // A REG_DWORD comes back as int and a REG_QWORD as long. The long is narrowed by a
            // cast, which keeps values that fit in 32 bits. Any other type, such as a string or
            // binary value, throws and aborts Load.
            object raw = key?.GetValue(valueName);
            if (raw == null)
            {
                return null;
            }
            if (raw is int i)
            {
                return i;
            }
            if (raw is long l)
            {
                return (int)l;
            }

            throw new InvalidOperationException($"Invalid type for '{valueName}'. Expected DWORD (32-bit integer).");
        }

        private static string ValidateString(string value, HashSet<string> allowed, string def, string context)
        {
            // Null or empty returns def. Otherwise the match is case-insensitive, and the message
            // for a miss lists the allowed tokens in the set's enumeration order.
            if (string.IsNullOrEmpty(value))
            {
                return def;
            }
            if (!allowed.Contains(value))
            {
                throw new InvalidOperationException($"Invalid value for {context}: '{value}'. Allowed: {string.Join(", ", allowed)}");
            }
            return value;
        }

        /// <summary>
        /// Callers apply their default with ?? before calling, so this only checks membership. For
        /// example, a value of 2 checked against {0, 1} throws with a message that names the
        /// context and the allowed values.
        /// </summary>
        private static int ValidateDword(int value, HashSet<int> allowed, int def, string context)
        {
            // If value came from def, it’s allowed by construction (def must be allowed).
            if (!allowed.Contains(value))
            {
                throw new InvalidOperationException($"Invalid value for {context}: '{value}'. Allowed: {string.Join(", ", allowed)}");
            }
            return value;
        }



        /// <summary>
        /// Validates Category and SubCategory combination rules.
        /// If SubCategory is non-None, Category must be "Drivers" or "All categories".
        /// </summary>
        private static void ValidateCategorySubCategoryCombination(HpiaConfig config, bool isUIInteractive)
        {
            // A null config is skipped without error. Otherwise the rule bites only for a partial
            // SubCategory selection.
            if (config == null)
            {
                return;
            }

            // If SubCategory is "None" (all false) or SubCategory is "All" (all true), no validation needed
            bool subCategoryHasAny = config.SubCategory != null && config.SubCategory.Any(kvp => kvp.Value != 0);
            bool subCategoryIsAll = config.SubCategory != null && config.SubCategory.Count == AllowedSubCategoryKeys.Count && config.SubCategory.All(kvp => kvp.Value != 0);

            if (!subCategoryHasAny || subCategoryIsAll)
            {
                return; // SubCategory is "None" or "All", no validation needed
            }

            // SubCategory is not "None" or "All", check Category constraints
            bool categoryHasDrivers = false;
            bool categoryIsAll = false;

            // Example: with Audio=1, Category Drivers=1 passes, and BIOS=1 alone fails. An empty
            // Category dictionary leaves both flags false, so a partial SubCategory with no
            // Category section also fails.
            if (config.Category != null && config.Category.Count > 0)
            {
                categoryHasDrivers = config.Category.ContainsKey(DRIVERS) && config.Category[DRIVERS] != 0;
                categoryIsAll = config.Category.Count == AllowedCategoryKeys.Count && config.Category.All(kvp => kvp.Value != 0);
            }

            // Example message: Audio selected with Category BIOS gives "SubCategory 'Audio' can
            // only be used with ... Current Category: 'BIOS'". With no category selected, the
            // display reads None.
            if (!categoryHasDrivers && !categoryIsAll)
            {
                // Create descriptive error message showing what subcategories and categories are actually selected
                var selectedSubCategories = config.SubCategory
                    .Where(kvp => kvp.Value != 0)
                    .Select(kvp => kvp.Key)
                    .ToList();

                var selectedCategories = config.Category != null && config.Category.Count > 0
                    ? config.Category
                        .Where(kvp => kvp.Value != 0)
                        .Select(kvp => kvp.Key)
                        .ToList()
                    : new List<string>();

                string subCategoryDisplay = selectedSubCategories.Count > 0
                    ? string.Join(", ", selectedSubCategories)
                    : DISPLAY_NONE;
                string categoryDisplay = selectedCategories.Count > 0
                    ? string.Join(", ", selectedCategories)
                    : DISPLAY_NONE;

                throw new InvalidOperationException(
                    $"SubCategory '{subCategoryDisplay}' can only be used with Category 'Drivers' or when all categories are selected. Current Category: '{categoryDisplay}'");
            }
        }
        /// <summary>
        /// Example: {BIOS:1, Drivers:0, Software:1} becomes "+BIOS,-Drivers,+Software", in the
        /// dictionary's enumeration order. Names with spaces, such as "Input Devices", are kept as
        /// they are. Only a 1 gets "+", and a null or empty dictionary gives "".
        /// </summary>
        private static string BuildSelectionString(Dictionary<string, int> dict)
        {
            if (dict == null || dict.Count == 0)
            {
                return string.Empty;
            }

            var parts = new List<string>();
            foreach (var kvp in dict)
            {
                parts.Add((kvp.Value == 1 ? "+" : "-") + kvp.Key);
            }

            return string.Join(",", parts);
        }

        /// <summary>
        /// Map validated policy values into user Settings for CLI validation.
        /// This approach mirrors how CLI args are mapped via Settings and avoids
        /// broad refactors to other subsystems that consume Settings.
        /// </summary>
        private static void ApplyConfigToSettings(HpiaConfig config)
        {
            // A null config changes nothing. All other writes go to Properties.Settings.Default
            // and the static AppParam members.
            if (config == null)
            {
                return;
            }

            // [Behavior]
            // Only touch settings when policy value is present to avoid noise; defaults handled by Settings.
            if (!string.IsNullOrEmpty(config.Action))
            {
                // When called from Load, Action and Operation are never empty, because
                // ValidateString substitutes defaults. Both are therefore written on every call.
                Properties.Settings.Default.Action = config.Action; // "List" | "Download" | "Extract" | "Install"
            }
            if (!string.IsNullOrEmpty(config.Operation))
            {
                Properties.Settings.Default.Operation = config.Operation; // "Analyze" | "DownloadSoftPaqs"
            }

            // Flags (0/1)
            Properties.Settings.Default.Debug = (config.Debug == 1);
            // These three flags are written unconditionally, so a policy that leaves them out
            // resets them to false rather than keeping earlier values.
            Properties.Settings.Default.ForceInstall = (config.Force == 1);
            Properties.Settings.Default.NoVersionCheck = (config.NoVersionCheck != 0);

            // Logging folder -> enable logging when provided
            if (!string.IsNullOrEmpty(config.LogFolder))
            {
                // LogFolder here may already hold the ReportFolder fallback applied in Load.
                Properties.Settings.Default.LogFolder = config.LogFolder;
            }

            // Only flip the enable-logging boolean if a LogFolder is actually present
            if (!string.IsNullOrEmpty(config.LogFolder))
            {
                Properties.Settings.Default.Log = true;
            }

            // Offline repository
            if (!string.IsNullOrEmpty(config.OfflineMode))
            {

                // A non-empty OfflineMode has four effects in turn: the repository path, the
                // AppParam path, UseRepository, and Silent. It is treated as a path and not as a
                // flag.
                Properties.Settings.Default.OfflineRepositoryPath = config.OfflineMode;
            }

            // Also feed AppParam.OfflineModeRepositoryPath for CLI parsing flow
            if (!string.IsNullOrEmpty(config.OfflineMode))
            {
                ViewModels.AppParam.OfflineModeRepositoryPath = config.OfflineMode;
            }

            // Offline mode implies UseRepository
            if (!string.IsNullOrEmpty(config.OfflineMode))
            {
                Properties.Settings.Default.UseRepository = true;
            }

            // Offline mode implies Silent
            if (!string.IsNullOrEmpty(config.OfflineMode))
            {
                // This Silent value can be recomputed by the UIBehavior step below, which keeps it
                // true while OfflineMode is set.
                Properties.Settings.Default.Silent = true;
            }

            // Report folder
            if (!string.IsNullOrEmpty(config.ReportFolder))
            {
                Properties.Settings.Default.ReportFolder = config.ReportFolder;
            }

            // UIBehavior (Silent/Interactive)
            if (!string.IsNullOrEmpty(config.UIBehavior))
            {
                Properties.Settings.Default.UIBehavior = config.UIBehavior;
            }

            // Silent flag follows UIBehavior; offline mode keeps it set
            if (!string.IsNullOrEmpty(config.UIBehavior))
            {
                // UIBehavior is always non-empty after Load, so this line always runs and
                // overrides earlier Silent values. Example: Interactive without OfflineMode gives
                // false, Interactive with OfflineMode gives true, and Silent gives true.
                Properties.Settings.Default.Silent = config.UIBehavior.Equals(UI_SILENT, StringComparison.OrdinalIgnoreCase) || !string.IsNullOrEmpty(config.OfflineMode);
            }

            // SoftPaq folders / options
            if (!string.IsNullOrEmpty(config.SoftPaqDownloadFolder))
            {
                Properties.Settings.Default.DownloadFolder = config.SoftPaqDownloadFolder;
            }
            if (!string.IsNullOrEmpty(config.SoftPaqDownloadFolder))
            {
                ViewModels.AppParam.DownloadFolderForSPList = config.SoftPaqDownloadFolder;
            }

            // Validated options are always 0 or above, so both folder options are written on every
            // call.
            if (config.SoftPaqDownloadFolderOption >= 0)
            {
                Properties.Settings.Default.DownloadOption = (uint)config.SoftPaqDownloadFolderOption;
            }

            if (!string.IsNullOrEmpty(config.SoftPaqExtractFolder))
            {
                Properties.Settings.Default.UnpackFolder = config.SoftPaqExtractFolder;
            }
            if (!string.IsNullOrEmpty(config.SoftPaqExtractFolder))
            {
                ViewModels.AppParam.UnpackFolderForSPList = config.SoftPaqExtractFolder;
            }

            if (config.SoftPaqExtractFolderOption >= 0)
            {
                Properties.Settings.Default.UnpackOption = (uint)config.SoftPaqExtractFolderOption;
            }

            // SoftPaq list file/spec
            if (!string.IsNullOrEmpty(config.SoftPaqListFile))
            {
                // The list file path goes only to AppParam, not to Settings.
                ViewModels.AppParam.SPListFile = config.SoftPaqListFile;
            }

            // Any SPList provided implies Silent
            if (!string.IsNullOrEmpty(config.SoftPaqListFile))
            {
                // This comes after the UIBehavior step, so a list file forces Silent even when
                // UIBehavior is Interactive.
                Properties.Settings.Default.Silent = true;
            }

            // Max downloads (already coerced/capped at [1..5] in Load())
            Properties.Settings.Default.MaxDownloadNum = (uint)config.MaxDownloadNumber;

            // [Network] proxy (only apply when non-empty)
            if (!string.IsNullOrEmpty(config.ProxyURL))
            {
                Properties.Settings.Default.ProxyURL = config.ProxyURL;
            }
            if (!string.IsNullOrEmpty(config.ProxyDomain))
            {
                Properties.Settings.Default.ProxyDomain = config.ProxyDomain;
            }
            // A ProxyPort taken from the explicit registry value is not validated in Load. A
            // non-numeric one, such as "abc", fails TryParse and leaves the existing ProxyPort
            // setting unchanged.
            if (!string.IsNullOrEmpty(config.ProxyPort) && int.TryParse(config.ProxyPort, out int port))
            {
                Properties.Settings.Default.ProxyPort = (uint)port;
            }
            if (!string.IsNullOrEmpty(config.ProxyUser))
            {
                Properties.Settings.Default.ProxyUser = config.ProxyUser;
            }
            // The proxy password is stored only in encrypted form, as /ProxyPassword stores it.
            if (!string.IsNullOrEmpty(config.ProxyPassword))
            {
                Properties.Settings.Default.ProxyPassword = ProtectedString.Encrypt(config.ProxyPassword);
            }
            if (!string.IsNullOrEmpty(config.ProxyPACFileURL))
            {
                Properties.Settings.Default.ProxyPACFileURL = config.ProxyPACFileURL;
            }

            // Selection filters: convert dicts back into comma-separated +/- strings with the
            // original accepted value names expected by the CLI parser
            Properties.Settings.Default.Category = BuildSelectionString(config.Category);
            // An unspecified section has an empty dictionary, so the matching setting is
            // overwritten with "" on every call.
            Properties.Settings.Default.SubCategory = BuildSelectionString(config.SubCategory);
            // Severity entries feed the Selection setting, in the same +/- form as Category.
            Properties.Settings.Default.Selection = BuildSelectionString(config.Severity);
        }

        #endregion Helpers

        /// <summary>
        /// Plain data carrier filled by Load, with public mutable fields. A bare instance, as
        /// returned when no policy exists or on error, has null strings, zero ints and empty
        /// dictionaries.
        /// </summary>
        public class HpiaConfig
        {
            public string SourceBaseUrl;
            public string UsageUrl;
            public string[] ConnectionTestUrls;
            public string ProxyURL;
            public string ProxyDomain;
            public string ProxyPort;
            public string ProxyUser;
            public string ProxyPassword;
            public string ProxyPACFileURL;
            /// <summary>
            /// Created non-null so Load can add entries without checks. Keys are the policy value
            /// names, and after Load each value is 0 or 1.
            /// </summary>
            public Dictionary<string, int> Category = new Dictionary<string, int>();
            public Dictionary<string, int> SubCategory = new Dictionary<string, int>();
            public Dictionary<string, int> Severity = new Dictionary<string, int>();

            // [Behavior] section
            public string Action;
            public int Debug;
            public int Force;
            public int NoVersionCheck;
            public string LogFolder;
            public string OfflineMode;
            public string Operation;
            public string ReportFolder;
            public string UIBehavior;
            public string SoftPaqDownloadFolder;
            public int SoftPaqDownloadFolderOption;
            public string SoftPaqExtractFolder;
            public int SoftPaqExtractFolderOption;
            public string SoftPaqListFile;
            public int MaxDownloadNumber;
        }
    }
}
