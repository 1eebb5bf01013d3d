/*
 * Starts and ends the WPF application: the static constructor sets up an assembly resolver,
 * network defaults and a last-chance exception handler. OnStartup then checks the signatures of
 * the app's binaries and starts logging. It logs the command line with secrets masked, applies
 * culture and config, and parses and verifies the parameters. After that it either shuts down with
 * an exit code or opens the main window. VerifySoftpaq serves a verify-only run, Relaunch restarts
 * the executable with a new language or config file, and OnExit settles the final exit code.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using System.Globalization;
using static IXVEVO.ImageAssistant.ImagePal.Models.Softpaq;
using Strings = IXVEVO.ImageAssistant.ImagePal.Resources.Strings;

namespace IXVEVO.ImageAssistant.ImagePal
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Null until OnStartup reaches its creation, which comes after the signature check, config
        /// repair and parameter parsing. Every exit path after that point records its last
        /// operation through it, and OnExit guards it with ?. because an early shutdown can leave
        /// it unset.
        /// </summary>
        internal WmiProviderHelper WmiProviderHelper;

        /// <summary>
        /// Runs once before any App instance exists, so the resolver and the unhandled-exception
        /// handler are in place before OnStartup touches any dependent assembly.
        /// </summary>
        static App()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(HpiaResolveEventHandler);
            // SystemDefault leaves the choice of TLS protocol version to the operating system
            // rather than pinning one.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            // Allows up to 10 concurrent connections per host for the ServicePointManager-based
            // web requests of this process.
            System.Net.ServicePointManager.DefaultConnectionLimit = 10;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            ViewModels.AppParam.InitIPC();
        }

        /// <summary>
        /// Culture subfolder names searched by CheckForSignedResourcestringsAssemblies for a
        /// satellite ImagePal.Resources.dll; a folder without the file is skipped.
        /// </summary>
        private static readonly string[] listOfLanguageSubDirs =
        {
            "de",
            "es",
            "en",
            "fr",
            "it",
            "ja",
            "ko",
            "pt-BR",
            "ru",
            "zh-HANS",
            "zh-HANT"
        };

        /// <summary>
        /// File names looked up beside the App assembly by
        /// CheckForSignedManageabilitySolutionsAssemblies; names that are not present on disk are
        /// skipped rather than reported.
        /// </summary>
        private static readonly string[] listOfManageabilitySolutionsBins =
        {
            "ImageCapture.exe",
            "UWPApps.exe",
            "CommunityToolkit.Mvvm.dll",
            "Fastenshtein.dll",
            "IXVEVO.Common.UI.Wpf.dll",
            "IXVEVO.Common.Utilities.dll",
            "IXVEVO.Logging.Serilog.dll",
            "IXVEVO.Manageability.Compression.dll",
            "IXVEVO.Manageability.Core.Cva.dll",
            "IXVEVO.Manageability.Core.DriverPack.dll",
            "IXVEVO.Manageability.Data.dll",
            "Microsoft.Bcl.AsyncInterfaces.dll",
            "Microsoft.Bcl.HashCode.dll",
            "Microsoft.Deployment.Compression.Cab.dll",
            "Microsoft.Deployment.Compression.dll",
            "Microsoft.Deployment.Compression.Zip.dll",
            "Microsoft.Extensions.Configuration.Abstractions.dll",
            "Microsoft.Extensions.Configuration.dll",
            "Microsoft.Extensions.DependencyInjection.Abstractions.dll",
            "Microsoft.Extensions.DependencyInjection.dll",
            "Microsoft.Extensions.Logging.Abstractions.dll",
            "Microsoft.Extensions.Logging.dll",
            "Microsoft.Extensions.Options.dll",
            "Microsoft.Extensions.Primitives.dll",
            "Microsoft.Win32.Registry.dll",
            "Microsoft.Xaml.Behaviors.dll",
            "Newtonsoft.Json.dll",
            "PeNet.Asn1.dll",
            "PeNet.dll",
            "Serilog.dll",
            "Serilog.Settings.AppSettings.dll",
            "Serilog.Sinks.Async.dll",
            "Serilog.Sinks.Console.dll",
            "Serilog.Sinks.File.dll",
            "Serilog.Sinks.Http.dll",
            "Serilog.Sinks.PeriodicBatching.dll",
            "Serilog.Sinks.RollingFile.dll",
            "SharpCompress.dll",
            "System.Buffers.dll",
            "System.ComponentModel.Annotations.dll",
            "System.Configuration.ConfigurationManager.dll",
            "System.Data.SqlClient.dll",
            "System.Diagnostics.DiagnosticSource.dll",
            "System.Memory.dll",
            "System.Numerics.Vectors.dll",
            "System.Runtime.CompilerServices.Unsafe.dll",
            "System.Security.AccessControl.dll",
            "System.Security.Cryptography.Pkcs.dll",
            "System.Security.Principal.Windows.dll",
            "System.ServiceModel.Primitives.dll",
            "System.Text.Encoding.CodePages.dll",
            "System.Text.Encodings.Web.dll",
            "System.Text.Json.dll",
            "System.Threading.Tasks.Extensions.dll",
            "System.ValueTuple.dll",
            "Z.ExtensionMethods.dll",
            "ZstdSharp.dll"
        };

        /// <summary>
        /// Called by the runtime when an assembly cannot be bound. It looks for "&lt;simple
        /// name&gt;.dll" first in the Windows system directory, then in this assembly's folder.
        /// Returning null, including after any exception, lets the runtime report the load failure
        /// as usual.
        /// </summary>
        private static Assembly HpiaResolveEventHandler(object sender, ResolveEventArgs args)
        {
            string assemblyName = args.Name.Split(',')[0];
            try
            {
                string sys32Path = Path.Combine(Environment.SystemDirectory, assemblyName + ".dll");
                if (File.Exists(sys32Path))
                {
                    return Assembly.LoadFile(sys32Path);
                }

                string local = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string localPath = Path.Combine(local, assemblyName + ".dll");
                if (File.Exists(localPath))
                {
                    return Assembly.LoadFile(localPath);
                }

                return null;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Runs the startup sequence in a fixed order. First come the signature check and the log,
        /// then config repair and the culture. After them come parameter parsing and verification,
        /// and only on NoError is the main window shown. Each early exit calls Shutdown with a code
        /// and returns before the window is created.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Registered before any view exists, so XAML that looks up "Locator" in the
            // application resources can find it.
            Current.Resources["Locator"] = ViewModels.ViewModelLocator.Locator;

            // Only captures the arguments here; ParseParameters runs later, once config and
            // culture are in place.
            var appParameter = new ViewModels.AppParam(e.Args);

            // get command line and replace HPImageAssistant.dll with HPImageAssistant.exe
            var commandLine = Environment.CommandLine.Replace("HPImageAssistant.dll", "HPImageAssistant.exe");
            // Splits on single spaces, so a quoted argument that contains spaces ends up in
            // several pieces; the /ipc: lookup below works on these pieces.
            var commandLineArray = commandLine.Split(' ');

            // Check Assembly is Trusted 
            if (!commandLine.Contains("/SkipPublisherCheck", StringComparison.CurrentCultureIgnoreCase))
            {
                // Each check returns the failing file paths one per line; an empty concatenation
                // means nothing failed.
                string unsignedFiles = CheckForSignedAppAssemblies();
                unsignedFiles += CheckForSignedResourcestringsAssemblies();
                unsignedFiles += CheckForSignedManageabilitySolutionsAssemblies();

                if (!string.IsNullOrEmpty(unsignedFiles))
                {
                    // In silent mode the failure is reported only through the exit code, with no
                    // dialog.
                    if (!Settings.Default.Silent)
                    {
                        PopupMsg.Show($"{Strings.ERR_AUTHENTICODE_CHECK_FAILED}\n\n{unsignedFiles}",
                                      Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error,
                                      ExitCodeType.AuthenticodeFailed);
                    }
                    var exitCode = ExitCodeType.AuthenticodeFailed;
                    // Logging has not been initialized yet, so this exit leaves no log entry; the
                    // return keeps the rest of OnStartup from running.
                    Current.Shutdown((int)exitCode);
                    return;
                }
            }

            ((App)Current).InitializeLog(Strings.APP_TITLE);
            Logger.Default.WriteLine($"{Strings.APP_TITLE} {Assembly.GetExecutingAssembly().GetName().Version}");

            var app = Current as App;
            if (app != null)
                PopupMsg.Set(app, Settings.Default.Silent);

            // The /ipc: token is kept for its own log line and removed from the command line that
            // is logged next.
            string ipc = commandLineArray.Find(q => q.StartsWith("/ipc:", StringComparison.OrdinalIgnoreCase));
            commandLine = commandLineArray.Where(q => !q.StartsWith("/ipc:", StringComparison.OrdinalIgnoreCase)).StringJoin(" ");
            // Masks the value after /BIOSPwdData: before the command line is logged, keeping the
            // switch name. For example, /BIOSPwdData:abc123 is logged as /BIOSPwdData:*****. The
            // value ends at whitespace outside double quotes, or at the closing quote of an
            // argument that opens with one ("/BIOSPwdData:my pass").
            commandLine = Regex.Replace(commandLine, @"(?<=""/BIOSPwdData:)[^""]*|(?<=/BIOSPwdData:)(?:[^\s""]+|""[^""]*""?)+", "*****", RegexOptions.IgnoreCase);
            Logger.Default.WriteLine("Command-Line: {0}", commandLine);
            if (ipc.IsNotNullOrEmpty())
            {
                // Logs only the value, with the "/ipc:" prefix removed.
                Logger.Default.WriteLine("ipc = {0}", ipc.ReplaceByEmpty("/ipc:"));
            }

            if (CfgSettings.IsDefaultConfigBad())
            {
                // The config file is repaired before any of its settings are used below.
                Logger.Default.Verbose("The config file is missing important settings. Attempting to fix. ", false);
                CfgSettings.FixConfigDefaultFile();
            }

            // IsSystem is true when the process runs under the LocalSystem account; web requests
            // are told which kind of account they run under.
            AccessType srcAcessType = new WindowsIdentity(WindowsIdentity.GetCurrent().Token).IsSystem ? AccessType.AccessType_SYSTEM : AccessType.AccessType_User;
            WebRequestParam.SetAccessType(srcAcessType);

            // The HPSign setting is forced on for every run, before the parameters are parsed and
            // the config policy is applied.
            Settings.Default.HPSign = true;

            // An empty Lang setting leaves the system culture in place.
            if (Settings.Default.Lang.IsNotNullOrEmpty())
            {
                try
                {
                    // An unknown culture name throws here and the empty catch keeps the system
                    // culture, so a bad Lang value never stops startup.
                    var culture = new CultureInfo(Settings.Default.Lang);
                    // The defaults cover threads created later, and the two lines after them cover
                    // this UI thread, which already exists.
                    CultureInfo.DefaultThreadCurrentCulture = culture;
                    CultureInfo.DefaultThreadCurrentUICulture = culture;
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
                catch
                {
                }
            }

            // The registry policy fills the settings the parameters are parsed from
            HpiaConfigProvider.GetFinalConfig();

            // Parse after setting culture so that if there is a parsing error it will be in the selected culture
            appParameter.ParseParameters();

            Services.TRServiceEx.Init();

            // Created here, after parsing, so that every exit path below can record its last
            // operation before shutting down.
            WmiProviderHelper = new WmiProviderHelper();
            WmiProviderHelper.InitializeBaseOnAppParam();

            // Verify
            var verifyResult = appParameter.VerifyParameters();
            // A run that ends without an exit code of its own (Shutdown() with none) reports this
            // one; see OnExit.
            Environment.ExitCode = (int)verifyResult;

            // Only NoError continues towards the main window; the two named codes get their own
            // status text, and every other result is reported as InvalidParameters.
            if (verifyResult == ExitCodeType.NoError)
            {
                // A verify-only run checks one file, records the outcome and exits without opening
                // any window.
                if (ViewModels.AppParam.SPPathToVerify.IsNotNullOrEmpty())
                {
                    IntegrityResults result = VerifySoftpaq(ViewModels.AppParam.SPPathToVerify);
                    string status = $"SoftPaq verify {ViewModels.AppParam.SPPathToVerify} exiting with exit code: {result}";

                    LastOperationStatusType statusType = result == IntegrityResults.NoError ? LastOperationStatusType.Success : LastOperationStatusType.Failure;
                    WmiProviderHelper.SetNewLastOperation(SubOperationType.VerifySoftpaq, statusType, status);
                    Logger.Default.WriteLine(status);

                    WmiProviderHelper.WriteBeforeExit(false);

                    // The exit code is the IntegrityResults value cast to int, so NoError from the
                    // check gives the same number as its enum value.
                    Current.Shutdown((int)result);
                    return;
                }

                // Applies only when the setting asks for the password from the environment and an
                // IPC connection was set up by the static constructor.
                if (Settings.Default.UseBIOSPwdEnv == true && ViewModels.AppParam.IPC.IsNotNull())
                {
                    var biosPassword = ProtectedString.Decrypt(ProtectedString.Encrypt(Settings.Default.BIOSPwdEnv));
                    var bios = new PasswordBIOSAdmin(PasswordBIOSAdmin.Usage.Set, null, biosPassword);
                    // The expected path of the password file: the download folder combined with
                    // the file name chosen by PasswordBIOSAdmin.
                    var file = Path.Combine(Settings.Default.DownloadFolder, bios.NewPwdFileName);
                    var result = bios.CreatePasswordFile(Settings.Default.DownloadFolder, ViewModels.AppParam.IPC, null);
                    // Only a non-empty password whose file could not be written is logged as a
                    // failure; in every other case the settings are pointed at the expected file
                    // path.
                    if (biosPassword != null && biosPassword.Length > 0 && result == false)
                    {
                        Logger.Default.WriteLine("BIOS password file not created from environment variable. Proceeding without BIOS password.");
                        Logger.Default.WriteLine("Error code : " + (int)ExitCodeType.FailedToCreateBiosAdminPasswordFile);
                    }
                    else
                    {
                        Settings.Default.BIOSPwdFile = file;
                    }
                }
            }
            else if (verifyResult == ExitCodeType.ParameterNoLongerSupported)
            {
                // Names the rejected switch in the status, taken from
                // AppParam.ParameterThatIsNoLongerSupported.
                string status = $"Exiting with exit code: {ExitCodeType.ParameterNoLongerSupported} as '{ViewModels.AppParam.ParameterThatIsNoLongerSupported}' is no longer supported";
                WmiProviderHelper.SetNewLastOperation(SubOperationType.Initialize, LastOperationStatusType.Failure, status);
                Logger.Default.WriteLine(status);
                WmiProviderHelper.WriteBeforeExit(false);
                Current.Shutdown((int)verifyResult);
                return;
            }
            else if (verifyResult == ExitCodeType.ReferenceFileViaCommandLineInvalidPath)
            {
                string status = $"Exiting with exit code: {ExitCodeType.ReferenceFileViaCommandLineInvalidPath} reference file path is invalid";
                WmiProviderHelper.SetNewLastOperation(SubOperationType.Initialize, LastOperationStatusType.Failure, status);
                Logger.Default.WriteLine(status);
                WmiProviderHelper.WriteBeforeExit(false);
                Current.Shutdown((int)verifyResult);
                return;
            }
            else
            {
                // Any verify result not handled above, whatever its own value, exits with
                // InvalidParameters.
                var exitCode3 = ExitCodeType.InvalidParameters;
                string status = $"Invalid parameters. Exiting with exit code: {exitCode3}";
                WmiProviderHelper.SetNewLastOperation(SubOperationType.Initialize, LastOperationStatusType.Failure, status);
                Logger.Default.WriteLine(status);
                WmiProviderHelper.WriteBeforeExit(false);
                Current.Shutdown((int)exitCode3);
                return;
            }

            // Reached only after NoError without a SoftPaq path to verify; color brushes are
            // initialized after the window is shown.
            MainWindow = new Views.MainWindow();
            MainWindow.Show();
            TRBase.InitTRBaseColorBrushes();
        }

        /// <summary>
        /// In a silent analyze run the WMI state is written here, because that run ends without the
        /// window paths that would write it.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (Settings.Default.Silent
                && Settings.Default.Operation.Equals(ViewModels.AppParam.STR_OPERATION_ANALYZE, StringComparison.CurrentCultureIgnoreCase))
            {
                // The null-conditional matters: an authenticode failure shuts down before
                // WmiProviderHelper is created.
                WmiProviderHelper?.WriteBeforeExit(false);
            }

            Logger.Default.Verbose("OnExit", false);

            // A code passed to Shutdown stands; a Shutdown without one reports Environment.ExitCode,
            // which the jobs set before they end the run.
            if (e.ApplicationExitCode == 0 && e.ApplicationExitCode != Environment.ExitCode)
            {
                // Example: VerifyParameters sets Environment.ExitCode to some non-zero value and a
                // later Shutdown() is called with no code, so ApplicationExitCode arrives as 0 and
                // is replaced by that value.
                Logger.Default.Verbose($"Change ApplicationExitCode from {e.ApplicationExitCode} to {Environment.ExitCode}", false);
                e.ApplicationExitCode = Environment.ExitCode;
            }
            Logger.Default.WriteLine("Exiting with exit code: {0}", e.ApplicationExitCode);

            base.OnExit(e);
        }

        /// <summary>
        /// Last-chance handler for exceptions on any thread. Non-Exception payloads are ignored.
        /// Out-of-memory ends the process at once, and other exceptions are logged and shown, with
        /// a shutdown only when the runtime is terminating.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exceptionInfo = e.ExceptionObject as Exception;
            if (exceptionInfo.IsNotNull())
            {
                if (exceptionInfo is OutOfMemoryException)
                {
                    // Collects first to free memory so that the logging and the dialog that follow
                    // have a chance to run.
                    GC.Collect();
                    Logger.Default.Verbose($"Unhandled out of memory exception {exceptionInfo}", false);
                    Logger.Default.Verbose("Stack trace " + exceptionInfo.StackTrace, false);
                    Logger.Default.Verbose($"TargetSite {exceptionInfo.TargetSite}", false);

                    Common.PopupMsg.Show(exceptionInfo.Message,
                        Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error,
                        ExitCodeType.Continue);
                    Logger.Default.WriteLine("Unhandled Exception {0}", exceptionInfo.Message);
                    // FailFast ends the process immediately, so OnExit does not run and no
                    // Shutdown exit code is reported.
                    Environment.FailFast($"{Strings.APP_TITLE} - {exceptionInfo.Message}");
                }
                else
                {
                    var exceptionMessage = new StringBuilder();
                    exceptionMessage.AppendLine(exceptionInfo.Message);
                    // Walks the whole inner-exception chain, one message per line, outermost
                    // first.
                    for (var inEx = exceptionInfo.InnerException; inEx.IsNotNull(); inEx = inEx.InnerException)
                    {
                        exceptionMessage.AppendLine(inEx.Message);
                    }

                    Logger.Default.WriteLine("Unhandled Exception " + exceptionMessage);
                    Logger.Default.WriteLine("Stack trace \n" + exceptionInfo.StackTrace);
                    Logger.Default.WriteLine($"TargetSite \n{exceptionInfo.TargetSite}");
                    Common.PopupMsg.Show(exceptionMessage.ToString(),
                    Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error,
                    ExitCodeType.Continue);

                    // A non-terminating exception is only logged and shown, and the app keeps
                    // running.
                    if (e.IsTerminating)
                    {
                        ExitCodeType exitCode = ExitCodeType.ExceptionOccurred;
                        Logger.Default.WriteLine("Exiting with exit code: {0}", exitCode);
                        Current.Shutdown((int)exitCode);
                    }
                }
            }
        }

        /// <summary>
        /// The Debug setting decides whether the app name is passed to the logger or null; the
        /// version returned through ver is not used here.
        /// </summary>
        public void InitializeLog(string appName)
        {
            string ver;
            if (Settings.Default.Debug)
            {
                Logger.InitializeDefault(appName, out ver);
            }
            else
            {
                Logger.InitializeDefault(null, out ver);
            }
        }

        /// <summary>
        /// Checks one SoftPaq file and returns an IntegrityResults value that becomes the process
        /// exit code. A missing file gives NotFound, a passing signature check gives NoError, and
        /// any other result is returned as the Softpaq object reports it. Each failure kind gets
        /// its own dialog, and a kind not listed below gets none.
        /// </summary>
        private IntegrityResults VerifySoftpaq(string softpaqPath)
        {
            if (File.Exists(softpaqPath) == false)
            {
                Logger.Default.WriteLine($"Error in {nameof(VerifySoftpaq)}. " +
                                         $"Unable to find the SoftPaq file specified: '{softpaqPath}'.");
                PopupMsg.Show(string.Format(Strings.ERR_UNABLE_TO_FIND_SOFTPAQ, softpaqPath),
                              Strings.APP_TITLE,
                              MessageBoxButton.OK, MessageBoxImage.Error,
                              ExitCodeType.NotFound);
                return IntegrityResults.NotFound;
            }

            var softpaq = new Softpaq(softpaqPath);
            if (softpaq.IsSignedByHP)
            {
                PopupMsg.Show(string.Format(Strings.SOFTPAQ_VALID_AND_SIGNED, softpaqPath),
                              Strings.APP_TITLE,
                              MessageBoxButton.OK, MessageBoxImage.Information,
                              ExitCodeType.NoError);
                return IntegrityResults.NoError;
            }
            
            if (softpaq.IsSignedByHPResult == IntegrityResults.InvalidCompany)
            {
                PopupMsg.Show(string.Format(Strings.ERR_NOT_SIGNED_BY_HP, softpaqPath),
                              Strings.APP_TITLE,
                              MessageBoxButton.OK, MessageBoxImage.Error,
                              ExitCodeType.InvalidCompany);
            }
            else if (softpaq.IsSignedByHPResult == IntegrityResults.AuthenticodeFailed)
            {
                PopupMsg.Show(string.Format(Strings.ERR_AUTHENTICODE_FAILED, softpaqPath),
                              Strings.APP_TITLE,
                              MessageBoxButton.OK, MessageBoxImage.Error,
                              ExitCodeType.AuthenticodeFailed);
            }
            else if (softpaq.IsSignedByHPResult == IntegrityResults.CertificateChainFailed)
            {
                PopupMsg.Show(string.Format(Strings.ERR_INVALID_CERTIFICATION_CHAIN, softpaqPath),
                              Strings.APP_TITLE,
                              MessageBoxButton.OK, MessageBoxImage.Error,
                              ExitCodeType.CertificateChainFailed);
            }
            else if (softpaq.IsSignedByHPResult == IntegrityResults.ExceptionOccurred)
            {
                PopupMsg.Show(String.Format(Strings.ERR_ERROR_VERIFYING_SOFTPAQ, softpaqPath, softpaq.IsSignedByHPExceptionErr),
                              Strings.APP_TITLE,
                              MessageBoxButton.OK, MessageBoxImage.Error,
                              ExitCodeType.ExceptionOccurred);
            }

            return softpaq.IsSignedByHPResult;
        }

        // if newCultureText = null don't add /Lang parameter
        // if newConfigFile = null don't /File parameter
        internal static int Relaunch(string newCultureText = null, string newConfigFile = null, ExitCodeType exitCode = ExitCodeType.NoError)
        {
            // Index 0 of the arguments is the executable path, which is why the loop below starts
            // at 1.
            var args = Environment.GetCommandLineArgs();
            string exeloc = Assembly.GetExecutingAssembly().Location;

            // when ImagePal is launched as a .DLL, it will launch as an .EXE
            if (exeloc.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                // Replaces the last four characters, e.g. "C:\Tools\ImagePal.dll" becomes
                // "C:\Tools\ImagePal.exe".
                exeloc = exeloc.Substring(0, exeloc.Length - 4) + ".exe";
            }

            // skip the old /lang unless a config file is specified, and the old /file if one is
            var ret = new StringBuilder();

            // Example: arguments [exe, "/Lang:fr", "/Silent"] with newCultureText "de" and no
            // config file drop /Lang:fr and produce "\"/Silent\" /Lang:de" after Trim.
            for (var i = 1; i < args.Length; i++)
            {
                if (args[i].StartsWith("/Lang:", StringComparison.OrdinalIgnoreCase) && newConfigFile.IsNullOrEmpty())
                    continue;
                if (args[i].StartsWith("/File:", StringComparison.OrdinalIgnoreCase) && newConfigFile.IsNotNullOrEmpty())
                    continue;
                // Each kept argument is re-quoted, so arguments that contain spaces survive the
                // round trip.
                ret.AppendFormat("\"{0}\" ", args[i]);
            }

            if (newCultureText.IsNotNullOrEmpty())
                ret.AppendFormat("/Lang:{0} ", newCultureText);
            if (newConfigFile.IsNotNullOrEmpty())
                ret.AppendFormat("/File:\"{0}\" ", newConfigFile);

            // The InvalidOperationException is thrown while the object is built, outside the try
            // below, so it reaches the caller instead of being logged.
            var p = new Process
            {
                StartInfo =
                {
                    FileName = exeloc,
                    WorkingDirectory = Path.GetDirectoryName(exeloc) ?? throw new InvalidOperationException(),
                    Arguments = ret.ToString().Trim()
                }
            };

            try
            {
                p.Start();

                // Normally the current instance ends by closing its main window and returns
                // exitCode. For a corrupted config file it waits for the new process and returns
                // that process's exit code instead.
                if (exitCode != ExitCodeType.CorruptedConfigFile)
                {
                    // Tell the caller that we want to exit
                    Application.Current?.MainWindow?.Close();
                }
                else
                {
                    Logger.Default.WriteLine("Waiting for relaunch process to exit");
                    p.WaitForExit();
                    return p.ExitCode;
                }
            }
            catch
            {
                // A failed start is only logged; the method then returns the exitCode it was
                // given.
                Logger.Default.WriteLine("Error trying to relaunch app");
            }

            return (int)exitCode;
        }

        /// <summary>
        /// Loads every assembly referenced by the App assembly and lists the location of each one
        /// that fails IsSignedAssemblyCheck. Unlike the two checks below it has no try/catch, so a
        /// load or check exception propagates out of OnStartup.
        /// </summary>
        internal string CheckForSignedAppAssemblies()
        {
            var strList = new StringBuilder();
            var referencedAssemblies = Assembly.GetAssembly(typeof(App)).GetReferencedAssemblies();
            var assemblies = new List<AssemblyName>(referencedAssemblies);

            foreach (var assemblyName in assemblies)
            {
                var assem = Assembly.Load(assemblyName);

                if (!Utilities.IsSignedAssemblyCheck(assem.Location))
                {
                    strList.AppendLine(assem.Location);
                }
            }

            return strList.ToString();
        }

        /// <summary>
        /// Checks the satellite resource DLL in each culture folder beside the Strings assembly. An
        /// exception from the check is logged and that file is not added to the list.
        /// </summary>
        internal string CheckForSignedResourcestringsAssemblies()
        {
            var strList = new StringBuilder();
            // Get References Resource Strings Assemblies
            string resBaseLocation = Path.GetDirectoryName(Assembly.GetAssembly(typeof(Strings)).Location);
            foreach (var dir in listOfLanguageSubDirs)
            {
                var filename = Path.Combine(resBaseLocation, dir, "ImagePal.Resources.dll");

                if (File.Exists(filename))
                {
                    try
                    {
                        var result = Utilities.IsSignedAssemblyCheck(filename);
                        if (!result)
                        {
                            strList.AppendLine(filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Default.WriteLine("Exception in CheckForSignedResourcestringsAssemblies :{0}", ex.Message);
                    }
                }
            }

            return strList.ToString();
        }

        /// <summary>
        /// Checks each listed binary in the folder of the App assembly. Files that are absent are
        /// skipped, and a check that throws is logged without the file being listed.
        /// </summary>
        internal string CheckForSignedManageabilitySolutionsAssemblies()
        {
            var strList = new StringBuilder();
            // Get References Assemblies
            string thisDllLocation = Path.GetDirectoryName(Assembly.GetAssembly(typeof(App)).Location);
            foreach (var fileName in listOfManageabilitySolutionsBins)
            {
                var filename = Path.Combine(thisDllLocation, fileName);

                if (File.Exists(filename))
                {
                    try
                    {
                        var result = Utilities.IsSignedAssemblyCheck(filename);
                        if (!result)
                        {
                            strList.AppendLine(filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Default.WriteLine("Exception in CheckForSignedResourcestringsAssemblies :{0}", ex.Message);
                    }
                }
            }

            return strList.ToString();
        }

    }
}
