/*
 * Turns command-line switches into static state and application settings, then converts the stored
 * setting strings into typed values and checks how they combine. The constructor loads the custom
 * config named by /File:, strips incomplete proxy credentials, and gives each remaining argument
 * to a chain of parsers that stops at the first one claiming it. Callers then run ParseParameters
 * to turn the Operation, Action, Selection, InstallType, Category and SubCategory strings into
 * enums, and VerifyParameters to get an exit code. Parsed values go to static properties and
 * Settings.Default, but the unsupported-parameter flag lives on the instance, so verification must
 * use the object that parsed.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.Manageability.Data;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using static IXVEVO.ImageAssistant.ImagePal.Common.InterProc;
using Application = System.Windows.Application;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
	/// <summary>
	/// Holds the parsed command line. The static properties outlive the instance, so a second
	/// construction overwrites only what its own switches set.
	/// </summary>
	public class AppParam
	{
		#region Operation, Action, etc parameter Strings & Enumerators
		/// <summary>
		/// Tokens shared by the list parsers. "+x" adds x, "-x" removes x, "all" adds every value
		/// except None, and "-all" empties the set built so far.
		/// </summary>
		public static readonly string ALL = "all";
		public static readonly char ADD = '+';
		public static readonly char REMOVE = '-';

		/// <summary>
		/// Setting strings compared case-insensitively by ParseOperation and ParseAction, and
		/// written directly by the shortcut switches in ParseParamSDM.
		/// </summary>
		public static readonly string STR_OPERATION_ANALYZE = "Analyze";
		public static readonly string STR_OPERATION_DOWNLOADSOFTPAQS = "DownloadSoftpaqs";

		public static readonly string STR_ACTION_DOWNLOAD = "Download";
		public static readonly string STR_ACTION_LIST = "List";
		public static readonly string STR_ACTION_AUTOREPORT = "AutoReport";
		public static readonly string STR_ACTION_EXTRACT = "Extract";
		public static readonly string STR_ACTION_INSTALL = "Install";
		public static readonly string STR_ACTION_UPDATECVA = "UpdateCVA";
		public static readonly string STR_ACTION_DOWNLOADCVA = "DownloadCVA";
		/// <summary>
		/// None means no /SELECTUPDATE or /SELECTLATEST was given. VerifyParameters turns None into
		/// SelectLatest for a DownloadSoftpaqs run.
		/// </summary>
		public enum DownloadSoftpaqMode { None, SelectUpdate, SelectLatest }
		/// <summary>
		/// None is left out whenever "all" is expanded.
		/// </summary>
		public enum InstallType { All, None, AutoInstallable, InfInstallable }

		/// <summary>
		/// These prefixes end with the colon, so a prefix match also requires the value separator.
		/// </summary>
		private const string PROXY_USER_ARG = "/ProxyUser:";
		private const string PROXY_PASSWORD_ARG = "/ProxyPassword:";
		private const string PROXY_DOMAIN_ARG = "/ProxyDomain:";
		private const string USE_FTP_ARG = "/UseFTP";
		private const string FTP_URL_ARG = "/FTPURL:";
		private const string FTP_USER_ARG = "/FTPUSER:";
		private const string FTP_PASSWORD_ARG = "/FTPPassword:";
		public const string SKIP_PUBLISHER_CHECK = "/SkipPublisherCheck";

		/// <summary>
		/// Shown as the category list in the combination error when Categories is null.
		/// </summary>
		private const string DISPLAY_NONE = "None";
		#endregion Operation, Action, etc parameter Strings & Enumerators

		/// <summary>
		/// Set by ParseOperation from Settings.Default.Operation. /AUTOMYPC, /AUTOREPORT,
		/// /SELECTUPDATE and /SELECTLATEST also set it directly while the switches are parsed.
		/// </summary>
		public static TR.WorkFlowType Operation { get; private set; }
		/// <summary>
		/// Set by ParseAction from Settings.Default.Action. VerifyParameters may change it to
		/// DownloadOnly for DownloadSoftpaqs.
		/// </summary>
		public static Solutions.JobOperation Action { get; private set; }
		/// <summary>
		/// Only assigned when every category token matched. After an unknown token it keeps its
		/// previous value, which is null at start, and VerifyParameters rejects null in silent
		/// mode.
		/// </summary>
		public static RecommendationCategory[] Categories { get; private set; }
		/// <summary>
		/// May already hold values from /SELECTCRITICAL before ParseSelection runs. ParseSelection
		/// builds on those values.
		/// </summary>
		public static RecommendationsAnalysis.SelectComponentsOption[] Selections { get; private set; }
		/// <summary>
		/// Starts from /SELECTSSMCOMP values. After ParseInstallType it is never null unless a
		/// token failed to match.
		/// </summary>
		public static InstallType[] InstallTypes { get; private set; }
		public static RecommendationSubCategory[] SubCategories { get; private set; }
		/// <summary>
		/// Resolved against the application base directory when the path is relative.
		/// </summary>
		public static string ReferenceFilePath { get; private set; }
		public static string SPListFile { get; set; }
		/// <summary>
		/// Null unless /Uwp: was given with yes or no. Any other value leaves it unchanged.
		/// </summary>
		public static bool? Uwp { get; private set; }

		/// <summary>
		/// Checked by VerifyParameters together with four subfolders when the repository is in use.
		/// </summary>
		public static string OfflineModeRepositoryPath { get; set; }

		public static DownloadSoftpaqMode SoftpaqDownloadMode { get; private set; }

		/// <summary>
		/// Created from the text after /ipc:. InitIPC sets it back to null.
		/// </summary>
		public static InterProc IPC { get; private set; }

		public static string SPPathToVerify { get; private set; }
		/// <summary>
		/// Taken from the first /File: argument. Null when that argument is absent, and passed to
		/// LoadSettings either way.
		/// </summary>
		public static string CustomConfig { get; private set; }

		// The download and unpack folders as specified in the SPList
		public static string DownloadFolderForSPList;
		/// <summary>
		/// The Settings value that the most recent /DownloadFolder: or /SoftpaqDownloadFolder:
		/// replaced. The constructor writes it back for SPList DownloadSoftpaqs runs.
		/// </summary>
		public static string OrigDownloadFolder;
		public static string UnpackFolderForSPList;
		public static string OrigUnpackFolder;

		// Proxy and domain user arguments
		private string[] _proxyParameters;

		/// <summary>
		/// Set by any FTP switch. VerifyParameters checks it before anything else.
		/// </summary>
		private bool _isParameterNoLongerSupported = false;

		// Parameter that is flagged as no longer supported and caused the 'ParameterNoLongerSupported' exit code to be reported
		public static string ParameterThatIsNoLongerSupported { get; private set; } = null;

		/// <summary>
		/// The order matters. /File: is read and the config loaded before any switch is parsed. The
		/// proxy arguments are captured before CheckProxyArg, which reads them through
		/// CheckParameterDependencies.
		/// </summary>
		public AppParam(string[] args)
		{
			//Get the Custom Config File Name
			foreach (var arg in args)
			{
				// Strips one pair of surrounding single quotes, so "'/File:a b.cfg'" is matched as
				// "/File:a b.cfg".
				string cleanedArg = CleanArg(arg);
				if (cleanedArg.StartsWith("/File:", StringComparison.CurrentCultureIgnoreCase))
				{
					// 6 is the length of "/File:", so "/File:c.cfg" gives "c.cfg".
					CustomConfig = cleanedArg.Substring(6);
					// Only the first /File: counts.
					break;
				}
			}

			// Extract any Proxy arguments so that we can pass them around if needed
			string[] proxyParameters = args
				.Select(arg => new { arg, CleanedArg = CleanArg(arg) })
				.Where(a => a.CleanedArg.StartsWith("/Proxy", StringComparison.CurrentCultureIgnoreCase))
				.Select(a => a.CleanedArg)
				.ToArray();
			// Kept cleaned and taken from the original arguments. CheckProxyArg's removals do not
			// change this array. The "/Proxy" prefix also catches /ProxyURL: and /ProxyPort:.
			_proxyParameters = proxyParameters;

			//reload the Custom Config File
			CfgSettings.Default.LoadSettings(CustomConfig);

			// Arguments removed here never reach the parsers, so the proxy settings CheckProxyArg
			// cleared stay empty.
			args = CheckProxyArg(args);

			foreach (string arg in args)
			{//check command line switches...
				// Quotes are stripped again because the args array still holds the raw strings.
				string cleanedArg = CleanArg(arg);
				// Each parser returns true only when it took the argument, and the chain stops
				// there. The order matters: "/ProxyPort:8080" is declined by ParseParamString and
				// ParseParamUrl before ParseParamInt takes it. FTP switches are recorded but
				// return false, so they pass through the later parsers.
				if (!ParseParamIPC(cleanedArg) && !ParseParamBool(cleanedArg) && !ParseParamString(cleanedArg) && !ParseParamUrl(cleanedArg) && !ParseParamInt(cleanedArg))
				{
					// The result is ignored, so an argument no parser recognizes is silently
					// dropped.
					ParseParamSDM(cleanedArg);
				}// end if
			}// end foreach

			// If the downloadnfolder is defined in the spList, the setting for the download folder 
			// and the unpack folder should be overridden
			if (!string.IsNullOrEmpty(SPListFile) && Operation == TR.WorkFlowType.DownloadSoftpaqs)
			{
				// OrigDownloadFolder is captured from Settings just before /DownloadFolder
				// overwrites it. Restoring it here means that, with an SPList DownloadSoftpaqs
				// run, the saved settings keep the earlier folders. The command-line value stays
				// in DownloadFolderForSPList. A folder no switch replaced is kept.
				Settings.Default.DownloadFolder = OrigDownloadFolder ?? Settings.Default.DownloadFolder;
				Settings.Default.UnpackFolder = OrigUnpackFolder ?? Settings.Default.UnpackFolder;
			}

			// Cleaning the Cfg Settings
			CfgSettings.Default.Clean();
		}
		/// <summary>
		/// Checks to see if the proxy is being used correctly before allowing settings to be saved 
		/// </summary>
		/// <param name="args">an array of commandline parameter strings</param>
		/// <returns>a modified array of commandline parameter strings if the proxy is being used improperly</returns>
		private string[] CheckProxyArg(string[] args)
		{
			// if any arguments besides URL are passed for Proxy, append the args to the ToolPackPath argument
			if (!CheckParameterDependencies(PROXY_USER_ARG, PROXY_PASSWORD_ARG, PROXY_DOMAIN_ARG))
			{
				// If missing a required proxy arg, clear out the proxy domain arg so it doesn't get used when constructing an IWR proxy cred
				Settings.Default.ProxyDomain = string.Empty;
				// The domain is used only with both user and password present. It is removed from
				// the arguments whenever the full triple is incomplete, even if user and password
				// are both there.
				args = args.Where(q => !CleanArg(q).StartsWith(PROXY_DOMAIN_ARG, StringComparison.CurrentCultureIgnoreCase)).ToArray();

				// User and password depend on each other. For example, with only "/ProxyUser:u",
				// both checks fail, the user argument is removed and both settings are cleared.
				// With user and password but no domain, only the domain is dropped.
				if (!CheckParameterDependencies(PROXY_USER_ARG, PROXY_PASSWORD_ARG))
				{
					// If missing a required proxy arg, clear out the proxyuser & password args so they don't get used when constructing an IWR proxy cred
					Settings.Default.ProxyUser = string.Empty;
					Settings.Default.ProxyPassword = string.Empty;
					args = args.Where(q => !CleanArg(q).StartsWith(PROXY_USER_ARG, StringComparison.CurrentCultureIgnoreCase) && !CleanArg(q).StartsWith(PROXY_PASSWORD_ARG, StringComparison.CurrentCultureIgnoreCase)).ToArray();
				}
			}
			return args;
		}
		/// <summary>
		/// Determines if all of the specified parameters are found in the proxy parameters array
		/// </summary>
		/// <param name="parameters">The collection of parameter name to look for</param>
		/// <returns>True if all of the specified parameters are found</returns>
		private bool CheckParameterDependencies(params string[] parameters)
		{
			// With an empty parameter list this returns false. Each parameter is matched by prefix
			// against the proxy arguments (without their quotes). The whole call is true only if every
			// prefix is found.
			bool isMatch = false;

			// For example, with the prefixes ("/ProxyUser:", "/ProxyPassword:") and proxy
			// arguments ["/ProxyUser:u"], the first prefix matches, the second does not, the loop
			// breaks, and the result is false.
			foreach (var parameter in parameters)
			{
				// Check to see if any proxy parameter starts with the parameter we are looking for
				isMatch = _proxyParameters.Any(proxyParameter => proxyParameter.StartsWith(parameter, StringComparison.CurrentCultureIgnoreCase));

				// If we didn't find a match for the current parameter, no need to check other parameters
				if (!isMatch)
				{
					break;
				}
			}
			return isMatch;
		}
		/// <summary>
		/// Puts IPC back in the state it has when no /ipc: switch was given.
		/// </summary>
		public static void InitIPC()
		{
			IPC = null;
		}
		/// <summary>
		/// Only a value both starting and ending with a single quote is unwrapped. For example,
		/// "'C:\a b'" becomes "C:\a b", and "'abc" is returned unchanged.
		/// </summary>
		private string CleanArg(string arg)
		{
			//remove tailing ' if exist, fix for the issue path as argument of /proxyurl
			if (arg.StartsWith("'") && arg.EndsWith("'")) { return arg.Substring(1, arg.Length - 2); }
			else return arg;
		}

		/// <summary>
		/// Matches only flags with no value, by whole-argument case-insensitive comparison. So
		/// "/Debug:Verbose" is not taken here and goes on to ParseParamString.
		/// </summary>
		private bool ParseParamBool(string arg)
		{
			bool parsedOK = true;
			if (String.Compare(arg, "/UseLocalKB", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.UseLocalKB = true;
			}
			else if (String.Compare(arg, USE_FTP_ARG, StringComparison.OrdinalIgnoreCase) == 0)
			{
				parsedOK = false; // FTP not supported, register as unsupported parameter
				_isParameterNoLongerSupported = true;
				ParameterThatIsNoLongerSupported = USE_FTP_ARG;
			}
			else if (String.Compare(arg, "/UseLocalRef", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.UseLocalRef = true;
			}
			else if (String.Compare(arg, "/AllowHPDotComAsTarget", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.AllowHPDotComAsTarget = true;
			}
			else if (String.Compare(arg, "/Debug", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.Debug = true;
			}
			else if (String.Compare(arg, "/SkipBIOSSettings", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.SkipBIOSSettings = true;
			}
			else if (String.Compare(arg, "/NoVersionCheck", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.NoVersionCheck = true;
			}
			else if (String.Compare(arg, "/Silent", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.Silent = true;
			}
			else if (String.Compare(arg, "/Noninteractive", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// Noninteractive always implies Silent.
				Settings.Default.Noninteractive = true;
				Settings.Default.Silent = true;
			}
			else if (String.Compare(arg, "/LogZip", StringComparison.OrdinalIgnoreCase) == 0)
			{
				// /LogZip turns on the same Log setting that /LogFolder: sets.
				Settings.Default.Log = true;
			}
			else if (String.Compare(arg, "/AutoCleanup", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.AutoCleanup = true;
			}
			else if (String.Compare(arg, "/IgnoreGenericOsError", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.IgnoreGenericOsError = true;
			}
			else if (String.Compare(arg, "/Force", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.ForceInstall = true;
			}
			else if (String.Compare(arg, SKIP_PUBLISHER_CHECK, StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				Settings.Default.SkipPublisherCheck = true;
			}
			else
			{
				parsedOK = false;
			}
			return parsedOK;
		}
		/// <summary>
		/// The value is everything after the first colon, so colons inside it survive. For example,
		/// "/DownloadFolder:C:\dl" splits into ["/DownloadFolder", "C", "\dl"], and param is
		/// "C:\dl". An argument with no colon returns false straight away.
		/// </summary>
		private bool ParseParamString(string arg)
		{
			var splits = arg.Split(':');
			bool parsedOK = false;
			if (splits.Length >= 2)
			{
				string param = string.Join(string.Empty, arg.Substring(splits[0].Length + 1));
				// Starts as true. Only an unmatched prefix or an FTP switch turns it false, so a
				// known switch with an odd value still counts as taken.
				parsedOK = true;
				if (arg.StartsWith("/Lang:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.Lang = param;
				}
				else if (arg.StartsWith(PROXY_USER_ARG, StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.ProxyUser = param;
				}
				else if (arg.StartsWith(PROXY_PASSWORD_ARG, StringComparison.CurrentCultureIgnoreCase))
				{
					// The password is stored in the form ProtectedString.Encrypt returns, not as
					// typed.
					Settings.Default.ProxyPassword = ProtectedString.Encrypt(param);
				}
				else if (arg.StartsWith(PROXY_DOMAIN_ARG, StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.ProxyDomain = param;
				}
				else if (arg.StartsWith(FTP_USER_ARG, StringComparison.CurrentCultureIgnoreCase))
				{
					parsedOK = false; // FTP no longer supported, register as unsupported parameter
					_isParameterNoLongerSupported = true;
					ParameterThatIsNoLongerSupported = FTP_USER_ARG;
				}
				else if (arg.StartsWith(FTP_PASSWORD_ARG, StringComparison.CurrentCultureIgnoreCase))
				{
					parsedOK = false; // FTP no longer supported, register as unsupported parameter
					_isParameterNoLongerSupported = true;
					ParameterThatIsNoLongerSupported = FTP_PASSWORD_ARG;
				}
				else if (arg.StartsWith("/DownloadFolder:", StringComparison.CurrentCultureIgnoreCase) || arg.StartsWith("/SoftpaqDownloadFolder:", StringComparison.CurrentCultureIgnoreCase))
				{
					// Captured before the overwrite. If the switch is repeated, this holds the
					// value written by the earlier switch, not the saved setting.
					OrigDownloadFolder = Settings.Default.DownloadFolder;
					// A relative folder is anchored to the application base directory.
					// /UnpackFolder: values are stored as given.
					param = CheckRelativePath(param);
					Settings.Default.DownloadFolder = param;
					DownloadFolderForSPList = param;
					// Tells CfgSettings the download folder came from the command line.
					CfgSettings.Default.IsDownloadFolderFromCmdLine = true;
				}
				else if (arg.StartsWith("/UnpackFolder:", StringComparison.CurrentCultureIgnoreCase) || arg.StartsWith("/SoftpaqExtractFolder:", StringComparison.CurrentCultureIgnoreCase))
				{
					OrigUnpackFolder = Settings.Default.UnpackFolder;
					Settings.Default.UnpackFolder = param;
					UnpackFolderForSPList = param;
				}
				else if (arg.StartsWith("/TargetFile:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.TargetFile = param;
				}
				else if (arg.StartsWith("/ReferenceFile", StringComparison.CurrentCultureIgnoreCase))
				{
					ReferenceFilePath = CheckRelativePath(param);
				}
				else if (arg.StartsWith("/Operation:", StringComparison.CurrentCultureIgnoreCase))
				{
					// Operation, Action, Category, SubCategory, Selection and InstallType are
					// stored only as raw strings here. ParseParameters converts them later.
					Settings.Default.Operation = param;
				}
				else if (arg.StartsWith("/Action:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.Action = param;
				}
				else if (arg.StartsWith("/Category:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.Category = param;
				}
				else if (arg.StartsWith("/SubCategory:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.SubCategory = param;
				}
				else if (arg.StartsWith("/Selection:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.Selection = param;
				}
				else if (arg.StartsWith("/InstallType:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.InstallType = param;
				}
				else if (arg.StartsWith("/ReportFolder:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.ReportFolder = param;
				}
				else if (arg.StartsWith("/ReportFilePath:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.ReportFilePath = param;
				}
				else if (arg.StartsWith("/ResultFilePath:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.ResultFilePath = param;
				}
				else if (arg.StartsWith("/VerifySoftpaq:", StringComparison.CurrentCultureIgnoreCase))
				{
					SPPathToVerify = param;
				}
				else if (arg.StartsWith("/SPList:", StringComparison.CurrentCultureIgnoreCase))
				{
					// Giving an SPList turns silent mode on.
					SPListFile = param;
					Settings.Default.Silent = true;
				}
				else if (arg.StartsWith("/BIOSPwdFile:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.BIOSPwdFile = param;
				}
				else if (arg.StartsWith("/BIOSPwdEnv:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.UseBIOSPwdEnv = true;
					try
					{
						// The named variable is read now, so the setting holds its value, not its
						// name. A missing variable or any exception leaves null, which
						// VerifyParameters reports.
						Settings.Default.BIOSPwdEnv = Environment.GetEnvironmentVariable(param);
					}
					catch
					{
						Settings.Default.BIOSPwdEnv = null;
					}
				}
				else if (arg.StartsWith("/BIOSPwdData:", StringComparison.CurrentCultureIgnoreCase))
				{
					// This flag lets VerifyParameters detect a conflict with /BIOSPwdEnv: or
					// /BIOSPwdFile: even when the data itself is empty.
					Settings.Default.UseBIOSPwdData = true;
					// Check for userinput.
					Settings.Default.BIOSPwdData = (!string.IsNullOrEmpty(param)) ? param : string.Empty;
				}
				else if (arg.StartsWith("/Uwp:", StringComparison.CurrentCultureIgnoreCase))
				{
					// Matched case-insensitively. Values other than yes or no leave Uwp as it was,
					// while the switch still counts as parsed.
					if (param.Equals("yes", StringComparison.CurrentCultureIgnoreCase))
					{
						Uwp = true;
					}
					else if (param.Equals("no", StringComparison.CurrentCultureIgnoreCase))
					{
						Uwp = false;
					}
				}
				else if (arg.StartsWith("/LogFolder:", StringComparison.CurrentCultureIgnoreCase))
				{
					// Naming a log folder also turns logging on.
					Settings.Default.LogFolder = param;
					Settings.Default.Log = true;
				}
				else if (arg.StartsWith("/OfflineMode:", StringComparison.CurrentCultureIgnoreCase))
				{
					// The path goes to both the setting and the static property. VerifyParameters
					// checks the static property, and the repository flag and silent mode are
					// forced on.
					Settings.Default.OfflineRepositoryPath = param;
					OfflineModeRepositoryPath = param;
					Settings.Default.UseRepository = true;
					Settings.Default.Silent = true;
				}
				else if (arg.StartsWith("/Debug:", StringComparison.CurrentCultureIgnoreCase))
				{
					// Any /Debug: value turns Debug on. VerboseLog needs the value to pass the
					// Verbose check.
					if (param.EqualsIgnoreCase("Verbose"))
					{
						Settings.Default.VerboseLog = true;
					}
					Settings.Default.Debug = true;
				}
				else
				{
					parsedOK = false;
				}
			}
			return parsedOK;
		}
		/// <summary>
		/// The digits after the first colon are parsed as uint, so "/ProxyPort:8080" stores 8080.
		/// "/ProxyPort:-1" or a non-number fails the parse and goes on to ParseParamSDM.
		/// </summary>
		private bool ParseParamInt(string arg)
		{
			var splits = arg.Split(':');
			bool parsedOK = false;
			uint pNumber;
			if (splits.Length >= 2 && uint.TryParse(String.Join(string.Empty, splits.Skip(1)), out pNumber))
			{
				parsedOK = true;
				if (arg.StartsWith("/ProxyPort:", StringComparison.CurrentCultureIgnoreCase))
				{
					Settings.Default.ProxyPort = pNumber;
				}
				else
				{
					parsedOK = false;
				}
			}
			return parsedOK;
		}
		private bool ParseParamUrl(string arg)
		{
			var splits = arg.Split(':');
			bool parsedOK = false;
			if (splits.Length >= 2)
			{
				parsedOK = true;
				if (arg.StartsWith(FTP_URL_ARG, StringComparison.CurrentCultureIgnoreCase))
				{
					parsedOK = false; // FTP no longer supported, register as unsupported parameter
					_isParameterNoLongerSupported = true;
					ParameterThatIsNoLongerSupported = FTP_URL_ARG;
				}
				else if (arg.StartsWith("/HTTPURL:", StringComparison.CurrentCultureIgnoreCase))
				{
					if (splits.Length == 2)
					{
						Settings.Default.HTTPURL2 = "https://" + string.Join(string.Empty, splits.Skip(1));
					}
					else if (splits.Length > 2)
					{
						Settings.Default.HTTPURL2 = "https:" + string.Join(":", splits.Skip(2));
					}
					// A trailing slash is added unless one is already there.
					if (!Settings.Default.HTTPURL2.EndsWith("/"))
					{
						Settings.Default.HTTPURL2 += '/';
					}
				}
				else if (arg.StartsWith("/ProxyURL:", StringComparison.CurrentCultureIgnoreCase))
				{
					string proxyURL;
					if (splits.Length == 2)
					{
						// "/ProxyURL:proxy" stores "proxy".
						proxyURL = string.Join(string.Empty, splits.Skip(1));
					}
					else if (splits.Length > 2)
					{
						proxyURL = (string.Join(":", splits.Skip(2))).Substring(2); // Drop the leading slashes
					}
					else
					{
						proxyURL = string.Empty;
					}
					Settings.Default.ProxyURL = proxyURL;
				}
				else
				{
					parsedOK = false;
				}
			}
			return parsedOK;
		}
		private bool ParseParamIPC(string arg)
		{
			bool parsedOK = false;
			if (arg.StartsWith("/ipc:", StringComparison.CurrentCultureIgnoreCase))
			{
				var splits = arg.Split(':');
				if (splits.Length >= 2)
				{
					// Only the text between the first and second colon becomes the connection
					// name.
					IPC = new InterProc(splits[1]);
					parsedOK = true;
				}
			}
			return parsedOK;
		}
		/// <summary>
		/// Shortcut switches matched by whole-argument case-insensitive comparison. Some write only
		/// the setting strings, which ParseOperation and ParseAction convert later. Others also set
		/// the typed properties at once.
		/// </summary>
		private bool ParseParamSDM(string arg)
		{
			bool parsedOK = true;
			if (String.Compare(arg, "/AUTO", StringComparison.OrdinalIgnoreCase) == 0)
			{// special switch to do everything
				// /AUTO sets only the strings. Operation and Action take their typed values when
				// ParseParameters runs.
				Settings.Default.Operation = STR_OPERATION_ANALYZE;
				Settings.Default.Action = STR_ACTION_INSTALL;
				Settings.Default.Silent = true;
			}
			else if (String.Compare(arg, "/AUTOMYPC", StringComparison.OrdinalIgnoreCase) == 0)
			{// special switch to do everything and make sure no change to the current computer and analyze only
				Settings.Default.Operation = STR_OPERATION_ANALYZE;
				// /AUTOMYPC sets the typed values immediately but does not force silent mode.
				Operation = TR.WorkFlowType.AnalyzeImage;

				Settings.Default.Action = STR_ACTION_INSTALL;
				Action = Solutions.JobOperation.DownloadAndInstall;
			}
			else if (String.Compare(arg, "/AUTOREPORT", StringComparison.OrdinalIgnoreCase) == 0)
			{ // special switch to do everything based on Recommended and create Report
				Settings.Default.Operation = STR_OPERATION_ANALYZE;
				Operation = TR.WorkFlowType.AnalyzeImage;

				Settings.Default.Action = STR_ACTION_AUTOREPORT;
				Action = Solutions.JobOperation.None;

				Settings.Default.Silent = true;
			}
			else if (String.Compare(arg, "/DOWNONLY", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.Action = STR_ACTION_DOWNLOAD;
				Action = Solutions.JobOperation.DownloadOnly;
			}
			else if (String.Compare(arg, "/DOWNUNPACK", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.Action = STR_ACTION_EXTRACT;
				Action = Solutions.JobOperation.DownloadAndExtract;
			}
			else if (String.Compare(arg, "/DOWNINSTALL", StringComparison.OrdinalIgnoreCase) == 0)
			{
				Settings.Default.Action = STR_ACTION_INSTALL;
				Action = Solutions.JobOperation.DownloadAndInstall;
			}
			else if (String.Compare(arg, "/SELECTCRITICAL", StringComparison.OrdinalIgnoreCase) == 0)
			{
				if (Selections == null)
				{
					// The value is merged through a HashSet, so repeating the switch adds no
					// duplicate. ParseSelection keeps it because it starts from the existing
					// Selections.
					Selections = new RecommendationsAnalysis.SelectComponentsOption[] { RecommendationsAnalysis.SelectComponentsOption.Critical };
				}
				else
				{
					HashSet<RecommendationsAnalysis.SelectComponentsOption> hsSelection = new HashSet<RecommendationsAnalysis.SelectComponentsOption>(Selections);
					hsSelection.Add(RecommendationsAnalysis.SelectComponentsOption.Critical);
					Selections = hsSelection.ToArray();
				}
			}
			else if (String.Compare(arg, "/SELECTSSMCOMP", StringComparison.OrdinalIgnoreCase) == 0)
			{
				if (InstallTypes == null)
				{
					// Merged the same way. ParseInstallType starts from these values too.
					InstallTypes = new InstallType[] { InstallType.AutoInstallable };
				}
				else
				{
					HashSet<InstallType> hsInstall = new HashSet<InstallType>(InstallTypes);
					hsInstall.Add(InstallType.AutoInstallable);
					InstallTypes = hsInstall.ToArray();
				}
			}
			else if (String.Compare(arg, "/SELECTUPDATE", StringComparison.OrdinalIgnoreCase) == 0)
			{// special switch for SoftPaq
				Settings.Default.Operation = STR_OPERATION_DOWNLOADSOFTPAQS;
				// Setting Operation now lets the constructor's SPList check see DownloadSoftpaqs
				// before ParseParameters runs.
				Operation = TR.WorkFlowType.DownloadSoftpaqs;
				SoftpaqDownloadMode = DownloadSoftpaqMode.SelectUpdate;
				Settings.Default.Silent = true;
			}
			else if (String.Compare(arg, "/SELECTLATEST", StringComparison.OrdinalIgnoreCase) == 0)
			{// special switch for SoftPaq
				Settings.Default.Operation = STR_OPERATION_DOWNLOADSOFTPAQS;
				Operation = TR.WorkFlowType.DownloadSoftpaqs;
				SoftpaqDownloadMode = DownloadSoftpaqMode.SelectLatest;
				Settings.Default.Silent = true;
			}
			else if (String.Compare(arg, "/RUNHIDDEN", StringComparison.OrdinalIgnoreCase) == 0)
			{ // special switch to allow UI do everything in background
				Settings.Default.Silent = true;
			}
			else
			{
				parsedOK = false;
			}
			return parsedOK;
		}

		/// <summary>
		/// Unknown covers both an empty setting and an unmatched string. The two names differ, so
		/// at most one of the ifs matches.
		/// </summary>
		private void ParseOperation()
		{
			Operation = TR.WorkFlowType.Unknown;
			if (String.IsNullOrEmpty(Settings.Default.Operation))
				return;

			if (String.Compare(Settings.Default.Operation, STR_OPERATION_ANALYZE, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Operation = TR.WorkFlowType.AnalyzeImage;
			}
			if (String.Compare(Settings.Default.Operation, STR_OPERATION_DOWNLOADSOFTPAQS, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Operation = TR.WorkFlowType.DownloadSoftpaqs;
			}
		}

		/// <summary>
		/// An empty setting gives None, while a non-empty unmatched one stays Invalid. List and
		/// AutoReport both map to None.
		/// </summary>
		private void ParseAction()
		{
			Action = Solutions.JobOperation.None;
			if (String.IsNullOrEmpty(Settings.Default.Action))
				return;

			Action = Solutions.JobOperation.Invalid;

			if (String.Compare(Settings.Default.Action, STR_ACTION_LIST, StringComparison.OrdinalIgnoreCase) == 0
				|| String.Compare(Settings.Default.Action, STR_ACTION_AUTOREPORT, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Action = Solutions.JobOperation.None;
			}
			else if (String.Compare(Settings.Default.Action, STR_ACTION_DOWNLOAD, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Action = Solutions.JobOperation.DownloadOnly;
			}
			else if (String.Compare(Settings.Default.Action, STR_ACTION_EXTRACT, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Action = Solutions.JobOperation.DownloadAndExtract;
			}
			else if (String.Compare(Settings.Default.Action, STR_ACTION_INSTALL, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Action = Solutions.JobOperation.DownloadAndInstall;
			}
			else if (String.Compare(Settings.Default.Action, STR_ACTION_UPDATECVA, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Action = Solutions.JobOperation.UpdateCVA;
			}
			else if (String.Compare(Settings.Default.Action, STR_ACTION_DOWNLOADCVA, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Action = Solutions.JobOperation.DownloadCVA;
			}
		}

		/// <summary>
		/// Adds every value except None and never removes, so existing entries stay.
		/// </summary>
		private void ParseCategoryAddAll(IEnumerable<RecommendationCategory> categoryEnums, HashSet<RecommendationCategory> cats)
		{
			foreach (var cat in categoryEnums)
			{
				if (cat != RecommendationCategory.None)
					cats.Add(cat);
			}
		}
		/// <summary>
		/// Tokens are applied left to right, so order matters. "all,-Drivers" gives everything
		/// except Drivers and Extension, while "-all,Drivers" gives only Drivers and Extension. An
		/// empty setting selects all. This set does not start from the previous Categories.
		/// </summary>
		private void ParseCategory()
		{
			HashSet<RecommendationCategory> cats = new HashSet<RecommendationCategory>();
			var categoryEnums = Enum.GetValues(typeof(RecommendationCategory)).Cast<RecommendationCategory>();

			if (String.IsNullOrEmpty(Settings.Default.Category))
			{
				ParseCategoryAddAll(categoryEnums, cats);
				Categories = cats.ToArray();
				return;
			}

			string[] tokens = Settings.Default.Category.Split(',');
			foreach (var token in tokens)
			{
				bool bAdd = true;
				string cat = token.Trim();
				// Empty tokens such as the middle one in "Drivers,,Audio" are skipped.
				if (cat.Length <= 0)
					continue;
				// Only one leading sign is stripped, so "+-x" is looked up as "-x" and fails.
				if (cat[0] == ADD)
				{
					cat = cat.Substring(1);
				}
				else if (cat[0] == REMOVE)
				{
					cat = cat.Substring(1);
					bAdd = false;
				}

				if (String.Compare(cat, ALL, StringComparison.OrdinalIgnoreCase) == 0)
				{
					if (bAdd)
					{
						ParseCategoryAddAll(categoryEnums, cats);
						continue;
					}
					else
					{
						cats.Clear();
						continue;
					}
				}

				bool bParsed = false;
				foreach (var catEnum in categoryEnums)
				{
					if (String.Compare(cat, catEnum.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						bParsed = true;
						if (bAdd)
						{
							// Adding or removing Drivers always adds or removes Extension with it.
							// Extension can still be named on its own.
							cats.Add(catEnum);
							// Driver includes Extension in GUI case.
							if (catEnum == RecommendationCategory.Drivers)
								cats.Add(RecommendationCategory.Extension);
						}
						else
						{
							cats.Remove(catEnum);
							if (catEnum == RecommendationCategory.Drivers)
								cats.Remove(RecommendationCategory.Extension);

						}
					}
				}
				if (!bParsed)
				{
					// One unknown token discards the whole list, and Categories keeps its previous
					// value.
					cats = null;
					break;
				}

			}
			if (cats != null)
				Categories = cats.ToArray();
		}
		private void ParseSubCategoryAddAll(IEnumerable<RecommendationSubCategory> subCategoryEnums, HashSet<RecommendationSubCategory> subs)
		{
			foreach (var sub in subCategoryEnums)
			{
				if (sub != RecommendationSubCategory.None)
					subs.Add(sub);
			}
		}
		/// <summary>
		/// Works like ParseCategory, but without the Drivers-Extension pairing.
		/// </summary>
		private void ParseSubCategory()
		{
			HashSet<RecommendationSubCategory> subs = new HashSet<RecommendationSubCategory>();
			var subCategoryEnums = Enum.GetValues(typeof(RecommendationSubCategory)).Cast<RecommendationSubCategory>();
			string subcategory = Settings.Default.SubCategory;

			if (String.IsNullOrEmpty(subcategory))
			{
				ParseSubCategoryAddAll(subCategoryEnums, subs);
				SubCategories = subs.ToArray();
				return;
			}

			string[] tokens = subcategory.Split(',');
			foreach (var cate in tokens)
			{
				bool bAdd = true;
				// All spaces are removed, so a value typed with spaces between the words of an
				// enum name still matches it.
				string cat = cate.Trim().Replace(" ", "");
				if (cat.Length <= 0)
					continue;
				if (cat[0] == ADD)
				{
					cat = cat.Substring(1);
				}
				else if (cat[0] == REMOVE)
				{
					cat = cat.Substring(1);
					bAdd = false;
				}

				if (String.Compare(cat, ALL, StringComparison.OrdinalIgnoreCase) == 0)
				{
					if (bAdd)
					{
						ParseSubCategoryAddAll(subCategoryEnums, subs);
						continue;
					}
					else
					{
						subs.Clear();
						continue;
					}
				}

				bool bParsed = false;
				foreach (var catEnum in subCategoryEnums)
				{
					if (String.Compare(cat, catEnum.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						bParsed = true;
						if (bAdd)
							subs.Add(catEnum);
						else
							subs.Remove(catEnum);
					}
				}
				if (!bParsed)
				{
					subs = null;
					break;
				}
			}
			if (subs != null)
				SubCategories = subs.ToArray();
		}

		/// <summary>
		/// Starts from any /SELECTCRITICAL result. So with an empty Selection setting, the result
		/// is those values plus every non-None option, and "-all" also clears the switch-added
		/// ones.
		/// </summary>
		private void ParseSelection()
		{
			HashSet<RecommendationsAnalysis.SelectComponentsOption> hsSelections;
			if (Selections != null)
			{
				hsSelections = new HashSet<RecommendationsAnalysis.SelectComponentsOption>(Selections);
			}
			else
			{
				hsSelections = new HashSet<RecommendationsAnalysis.SelectComponentsOption>();
			}

			var selectionEnums = Enum.GetValues(typeof(RecommendationsAnalysis.SelectComponentsOption)).Cast<RecommendationsAnalysis.SelectComponentsOption>();

			// An empty setting falls back to every non-None option, added to what the switches
			// supplied.
			if (String.IsNullOrEmpty(Settings.Default.Selection))
			{
				ParseSelectionAddAll(selectionEnums, hsSelections);
				Selections = hsSelections.ToArray();
				return;
			}

			string[] selections = Settings.Default.Selection.Split(',');
			foreach (var sel in selections)
			{
				bool bAdd = true;
				string selection = sel.Trim();
				if (selection.Length <= 0)
					continue;
				if (selection[0] == ADD)
				{
					selection = selection.Substring(1);
				}
				else if (selection[0] == REMOVE)
				{
					selection = selection.Substring(1);
					bAdd = false;
				}

				if (String.Compare(selection, ALL, StringComparison.OrdinalIgnoreCase) == 0)
				{
					if (bAdd)
					{
						ParseSelectionAddAll(selectionEnums, hsSelections);
						continue;
					}
					else
					{
						hsSelections.Clear();
						continue;
					}
				}

				bool bParsed = false;
				foreach (var selEnum in selectionEnums)
				{
					if (String.Compare(selection, selEnum.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
					{
						bParsed = true;
						if (bAdd)
							hsSelections.Add(selEnum);
						else
							hsSelections.Remove(selEnum);
					}
				}
				if (!bParsed)
				{
					hsSelections = null;
					break;
				}

			}
			if (hsSelections != null)
				Selections = hsSelections.ToArray();
		}
		private void ParseSelectionAddAll(IEnumerable<RecommendationsAnalysis.SelectComponentsOption> selectionEnums, HashSet<RecommendationsAnalysis.SelectComponentsOption> hsSelections)
		{
			foreach (var sel in selectionEnums)
			{
				if (sel != RecommendationsAnalysis.SelectComponentsOption.None)
					hsSelections.Add(sel);
			}
		}

		/// <summary>
		/// Unlike the other list parsers, an empty setting does not select all. It keeps what
		/// /SELECTSSMCOMP supplied, so with neither, InstallTypes becomes an empty array rather
		/// than null.
		/// </summary>
		private void ParseInstallType()
		{
			HashSet<InstallType> hsInstallTypes;
			if (AppParam.InstallTypes != null)
			{
				hsInstallTypes = new HashSet<InstallType>(AppParam.InstallTypes);
			}
			else
			{
				hsInstallTypes = new HashSet<InstallType>();
			}

			var installTypeEnums = Enum.GetValues(typeof(InstallType)).Cast<InstallType>();

			if (!String.IsNullOrEmpty(Settings.Default.InstallType))
			{
				string[] installTypes = Settings.Default.InstallType.Split(',');

				foreach (var it in installTypes)
				{
					bool bAdd = true;
					string installType = it.Trim();
					if (installType.Length <= 0)
						continue;
					if (installType[0] == ADD)
					{
						installType = installType.Substring(1);
					}
					else if (installType[0] == REMOVE)
					{
						installType = installType.Substring(1);
						bAdd = false;
					}

					if (String.Compare(installType, ALL, StringComparison.OrdinalIgnoreCase) == 0)
					{
						if (bAdd)
						{
							ParseInstallTypeAddAll(installTypeEnums, hsInstallTypes);
							continue;
						}
						else
						{
							hsInstallTypes.Clear();
							continue;
						}
					}

					bool bParsed = false;
					foreach (var typeEnum in installTypeEnums)
					{
						if (String.Compare(installType, typeEnum.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
						{
							bParsed = true;
							if (bAdd)
								hsInstallTypes.Add(typeEnum);
							else
								hsInstallTypes.Remove(typeEnum);
						}
					}
					if (!bParsed)
					{
						hsInstallTypes = null;
						break;
					}

				}
			}
			if (hsInstallTypes != null)
				AppParam.InstallTypes = hsInstallTypes.ToArray();
		}
		private void ParseInstallTypeAddAll(IEnumerable<InstallType> installTypeEnums, HashSet<InstallType> installTypes)
		{
			foreach (var sel in installTypeEnums)
			{
				if (sel != InstallType.None)
					installTypes.Add(sel);
			}
		}

		/// <summary>
		/// Call after construction and before VerifyParameters, which reads the values set here.
		/// Category and SubCategory are parsed only in silent mode, so otherwise they keep earlier
		/// values, null at start.
		/// </summary>
		public void ParseParameters()
		{
			ParseOperation();
			ParseAction();
			ParseSelection();
			ParseInstallType();

			if (Settings.Default.Silent)
			{
				ParseCategory();
				ParseSubCategory();
			}
		}

		/// <summary>
		/// "dl" counts as relative and becomes BaseDirectory\dl. A rooted path such as C:\dl parses
		/// as an absolute file URI and is returned unchanged, as is any string Uri.TryCreate
		/// rejects.
		/// </summary>
		public string CheckRelativePath(string path)
		{
			if (Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out Uri uri))
			{
				if (!uri.IsAbsoluteUri)
				{
					return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
				}
			}

			return path;
		}

		/// <summary>
		/// The checks run in a fixed order and the first failure wins. The DownloadSoftpaqs branch
		/// also changes Action and SoftpaqDownloadMode, so later code sees those defaults.
		/// </summary>
		public TR.ExitCodeType VerifyParameters()
		{
			if (_isParameterNoLongerSupported)
			{
				// A no-longer-supported switch outranks every other check.
				return TR.ExitCodeType.ParameterNoLongerSupported;
			}

			if (!string.IsNullOrEmpty(ReferenceFilePath) && !File.Exists(ReferenceFilePath))
			{
				// A missing reference file gets its own exit code under Analyze or /Force.
				// Otherwise it is reported as generally invalid parameters.
				if (Operation != TR.WorkFlowType.AnalyzeImage && !Settings.Default.ForceInstall)
				{
					return TR.ExitCodeType.InvalidParameters;
				}
				else
				{
					return TR.ExitCodeType.ReferenceFileViaCommandLineInvalidPath;
				}
			}

			if (Settings.Default.Silent || Settings.Default.Noninteractive)
			{
				if (!Settings.Default.ForceInstall)
				{
					// Silent runs without /Force need a known Operation, a valid Action and
					// non-null Categories and Selections. Note that Categories is parsed only when
					// Silent is set.
					if (Operation == TR.WorkFlowType.Unknown || Action == Solutions.JobOperation.Invalid || Categories == null || Selections == null)
					{
						Logger.Default.WriteLine("Silent mode must specify an Operation with valid Action, Categories, and Selections.");
						return TR.ExitCodeType.InvalidParameters;
					}
				}
				if (Action == Solutions.JobOperation.DownloadAndInstall && !string.IsNullOrEmpty(Settings.Default.TargetFile))
				{
					Logger.Default.WriteLine("/Action:Install is only applicable if TargetFile is This Computer.");
					return TR.ExitCodeType.InvalidParameters;
				}
			}
			else // Not a Silent mode
			{
				if (Settings.Default.AutoCleanup)
				{
					Logger.Default.WriteLine("/AutoCleanup is only applicable if used with /Silent or /Noninteractive.");
					return TR.ExitCodeType.InvalidParameters;
				}
			}

			if (Settings.Default.UseRepository)
			{
				// The repository root and the four subfolders named by the relative-path settings
				// must all exist.
				if (!Directory.Exists(OfflineModeRepositoryPath) ||
					!Directory.Exists(Path.Combine(OfflineModeRepositoryPath, Settings.Default.OfflineReferenceRelativePath)) ||
					!Directory.Exists(Path.Combine(OfflineModeRepositoryPath, Settings.Default.OfflinePlatformListRelativePath)) ||
					!Directory.Exists(Path.Combine(OfflineModeRepositoryPath, Settings.Default.OfflineCDSRelativePath)) ||
					!Directory.Exists(Path.Combine(OfflineModeRepositoryPath, Settings.Default.OfflineKBRelativePath)))
				{
					Logger.Default.WriteLine("/OfflineMode Repository path invalid " + OfflineModeRepositoryPath);
					return TR.ExitCodeType.InvalidParameters;
				}
				else if (Operation != TR.WorkFlowType.AnalyzeImage && !Settings.Default.ForceInstall)
				{
					Logger.Default.WriteLine("/OfflineMode only works with /Operation:Analyze or /Force.");
					return TR.ExitCodeType.InvalidParameters;
				}
				else if (Settings.Default.AutoCleanup)
				{
					Logger.Default.WriteLine("/AutoCleanup cannot be used with /OfflineMode.");
					return TR.ExitCodeType.InvalidParameters;
				}
			}
			else  // Not an offline mode
			{
				// /Force is accepted only together with /OfflineMode.
				if (Settings.Default.ForceInstall)
				{
					Logger.Default.WriteLine("/Force is only applicable if used with /OfflineMode.");
					return TR.ExitCodeType.InvalidParameters;
				}
			}

			if (Settings.Default.ForceInstall && !string.IsNullOrEmpty(Settings.Default.TargetFile))
			{
				Logger.Default.WriteLine("/Force is only applicable if used with /OfflineMode on This Computer");
				return TR.ExitCodeType.InvalidParameters;
			}

			if (Operation == TR.WorkFlowType.AnalyzeImage && Action != Solutions.JobOperation.None && Action != Solutions.JobOperation.DownloadOnly && Action != Solutions.JobOperation.DownloadAndExtract && Action != Solutions.JobOperation.DownloadAndInstall && Action != Solutions.JobOperation.DownloadCVA)
			{
				Logger.Default.WriteLine("AnalyzeImage operation is only valid with List, Download, Extract, and Install actions.");
				return TR.ExitCodeType.InvalidParameters;
			}

			// Softpaqs validation
			if (Operation == TR.WorkFlowType.DownloadSoftpaqs)
			{
				if (string.IsNullOrEmpty(Settings.Default.Action))
				{
					// An empty Action setting made ParseAction return None, so DownloadSoftpaqs
					// defaults it to DownloadOnly.
					Action = Solutions.JobOperation.DownloadOnly;
				}
				if (SoftpaqDownloadMode == DownloadSoftpaqMode.None)
				{
					SoftpaqDownloadMode = DownloadSoftpaqMode.SelectLatest;
				}
				if (Action != Solutions.JobOperation.None && Action != Solutions.JobOperation.DownloadOnly && Action != Solutions.JobOperation.DownloadAndExtract && Action != Solutions.JobOperation.UpdateCVA && Action != Solutions.JobOperation.DownloadCVA)
				{
					Logger.Default.WriteLine("DownloadSoftpaqs operation is only valid with Download, Extract, and UpdateCVA actions.");
					return TR.ExitCodeType.InvalidParameters;
				}
			}

			if (Operation == TR.WorkFlowType.DownloadSoftpaqs || Operation == TR.WorkFlowType.AnalyzeImage)
			{
				if (!string.IsNullOrEmpty(SPListFile))
				{
					if (!File.Exists(SPListFile))
					{
						Logger.Default.WriteLine("File specified with /SPList is invalid or does not exist.");
						return TR.ExitCodeType.InvalidParameters;
					}
				}
				else if (Action == Solutions.JobOperation.DownloadCVA && Operation == TR.WorkFlowType.DownloadSoftpaqs)
				{
					Logger.Default.WriteLine("The specified /Action is not supported for /Operation:DownloadSoftpaqs without /SPList.");
					Logger.Default.Verbose("/Operation:DownloadSoftpaqs /Action:DownloadCVA only works if the /SPList is valid.", false);
					return TR.ExitCodeType.InvalidParameters;
				}
			}

			// /SELECTUPDATE followed by /Operation:Analyze fails here. The later string makes
			// ParseOperation choose AnalyzeImage, while the download mode stays set.
			if (Operation != TR.WorkFlowType.DownloadSoftpaqs && SoftpaqDownloadMode != DownloadSoftpaqMode.None)
			{
				Logger.Default.WriteLine("/SelectUpdate and /SelectLatest are only valid for /Operation:DownloadSoftpaqs.");
				return TR.ExitCodeType.InvalidParameters;
			}

			// Password validation
			if (Settings.Default.UseBIOSPwdEnv || Settings.Default.UseBIOSPwdData)
			{
				// Exactly one BIOS password source may be used: a file, an environment variable,
				// or inline data.
				if (!string.IsNullOrEmpty(Settings.Default.BIOSPwdFile))
				{
					Logger.Default.WriteLine("/BIOSPwdFile cannot be used with /BIOSPwdData: or /BIOSPwdEnv:");
					return TR.ExitCodeType.InvalidParameters;
				}

				if (Settings.Default.UseBIOSPwdEnv && Settings.Default.UseBIOSPwdData)
				{
					Logger.Default.WriteLine("/BIOSPwdData: and /BIOSPwdEnv: cannot be used at the same time.");
					return TR.ExitCodeType.InvalidParameters;
				}

				// Set the error message.
				if (Settings.Default.UseBIOSPwdEnv && string.IsNullOrEmpty(Settings.Default.BIOSPwdEnv))
				{
					Logger.Default.WriteLine(@"Error encountered while trying to resolve the environment variable specified for use with /BIOSPwdEnv: ");
					return TR.ExitCodeType.InvalidParameters;
				}

				// No input.
				if (Settings.Default.UseBIOSPwdData && string.IsNullOrEmpty(Settings.Default.BIOSPwdData))
				{
					Logger.Default.WriteLine(@"Error encountered while trying to resolve the password specified with /BIOSPwdData:");
					return TR.ExitCodeType.InvalidParameters;
				}
			}

			if (!ValidateCategorySubCategoryCombination())
				return TR.ExitCodeType.InvalidParameters;

			return TR.ExitCodeType.NoError;
		}

		private bool ValidateCategorySubCategoryCombination()
		{
			// A partial SubCategory list is allowed only when Categories includes Drivers or holds
			// every non-None category. An empty list or the full list always passes.
			bool hasSubCategories = SubCategories != null && SubCategories.Length > 0;
			// One is subtracted for None, matching the "all" expansion, which skips None.
			int totalSubCategories = Enum.GetValues(typeof(RecommendationSubCategory)).Length - 1; // exclude None
			bool isAllSubCategories = SubCategories != null && SubCategories.Length == totalSubCategories;

			if (hasSubCategories && !isAllSubCategories)
			{
				bool hasDrivers = Categories != null && Categories.Contains(RecommendationCategory.Drivers);
				// Null Categories fail both tests, and the message then shows "None" as the
				// current category.
				bool hasAll = Categories != null && Categories.Length == Enum.GetValues(typeof(RecommendationCategory)).Length - 1;

				if (!hasDrivers && !hasAll)
				{
					string subCatNames = string.Join(", ", SubCategories.Select(sc => sc.ToString()));
					string catNames = Categories != null ? string.Join(", ", Categories.Select(c => c.ToString())) : DISPLAY_NONE;
					string errorMsg = $"SubCategory '{subCatNames}' can only be used with Category 'Drivers' or when all categories are selected. Current Category: '{catNames}'";

					Logger.Default.Error(errorMsg, false);

					// The error is always logged. The popup is shown only outside silent mode.
					if (!Settings.Default.Silent)
					{
						PopupMsg.Show(string.Format(Resources.Strings.ERR_CONFIG_MESSAGE, errorMsg), Resources.Strings.ERR_CONFIG_TITLE,
							MessageBoxButton.OK, MessageBoxImage.Hand, TR.ExitCodeType.InvalidParameters);
					}
					return false;
				}
			}

			return true;
		}
	}
}
