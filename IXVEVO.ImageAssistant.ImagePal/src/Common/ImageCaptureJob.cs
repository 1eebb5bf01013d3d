/*
 * Runs the ImageCapture.exe tool beside this assembly as a hidden child process and turns its
 * output into progress updates and, optionally, captured XML. DoWork verifies the executable's
 * signature unless told to skip it, builds the command line from the constructor options, starts
 * the process and polls until it exits. When no output file is given, the tool's result arrives
 * over a named pipe and is collected into _OutXML, which XMLOut exposes afterwards. Each stdout
 * line is hex-decoded into UTF-16 text in imageCaptureApp_OutputDataReceived and passed to
 * ReportProgress. Failures end up as text in LastError, and the tool's exit code in ExitCode.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Views;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    class ImageCaptureJob : BackgroundJob
    {
        private const int OUT_XML_INIT_CAPACITY = 4096;
        private const int EXIT_CODE_UNSUPPORTED_PLATFORM = 5;

        private StringBuilder _OutXML;
        private string _OutputFile;
        private bool _SkipBIOSSettings;
        private bool _SilentMode;
        private bool _SkipPublisherCheck;
        private int _LangId;
        /// <summary>
        /// Number of stdout lines seen so far, written only on the output-event thread; it drives
        /// both the skip of the first lines and the percentage passed to ReportProgress.
        /// </summary>
        private int _LineOutput;
        private const int NUM_LINES_OUTPUT_ESTIMATE = 1000;
        private const double NONINTERACTIVE_STEP = 2.0;
        public int ExitCode { get; private set; }
        public ImageCaptureJob(ProgressWindow progWnd,
            int langId = 0,
            bool skipBIOSSettings = false,
            string outputFile = null,
            bool silentMode = false,
            bool skipPublisherCheck = false) : base(progWnd)
        {
            // The window passed in must be an ImageCaptureProgressWnd; any other ProgressWindow
            // makes these casts throw InvalidCastException.
            _ProgressBar = ((ImageCaptureProgressWnd)_ProgressWindow).progressBar;
            _TextBlockDescription = ((ImageCaptureProgressWnd)_ProgressWindow).Description;
            _LangId = langId;
            _SkipBIOSSettings = skipBIOSSettings;
            _OutputFile = outputFile;
            _SilentMode = silentMode;
            _SkipPublisherCheck = skipPublisherCheck;
            ExitCode = 0;
        }

        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            // An empty or null output file selects pipe mode: the tool gets /FROMIMAGEPAL and its
            // XML is read back here instead of being written to a file.
            bool fromImagePal = string.IsNullOrEmpty(_OutputFile);
            StreamReader pipeStreamReader = null;
            string strLine;
            WorkEventArgs = e;
            Process imageCaptureApp = new Process();

            imageCaptureApp.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"ImageCapture.exe";
            // On a failed signature check the job returns before starting anything, leaving only
            // LastError set, so callers should check LastError rather than ExitCode.
            if (!_SkipPublisherCheck && !Utilities.IsSignedAssemblyCheck(imageCaptureApp.StartInfo.FileName))
            {
                LastError = string.Format("{0}\n\n{1}", Strings.ERR_AUTHENTICODE_CHECK_FAILED, imageCaptureApp.StartInfo.FileName);
                imageCaptureApp.Dispose();
                imageCaptureApp = null;
                return;
            }
            imageCaptureApp.StartInfo.CreateNoWindow = true;
            imageCaptureApp.StartInfo.UseShellExecute = false;
            imageCaptureApp.StartInfo.RedirectStandardOutput = true;
            imageCaptureApp.StartInfo.RedirectStandardError = true;
            // Arguments are appended in a fixed order, each followed by a space. For example,
            // skipBIOSSettings true, langId 1033 and outputFile C:\out.xml give: /SKIPBIOSSETTINGS
            // /LANG:1033 /OUTHEXTSTRING "C:\out.xml".
            if (_SkipBIOSSettings)
            {
                imageCaptureApp.StartInfo.Arguments = "/SKIPBIOSSETTINGS ";
            }
            if (_LangId != 0)
            {
                imageCaptureApp.StartInfo.Arguments += "/LANG:" + _LangId.ToString() + " ";
            }
            imageCaptureApp.StartInfo.Arguments += "/OUTHEXTSTRING ";
            if (_SilentMode)
            {
                imageCaptureApp.StartInfo.Arguments += "/SILENTMODE ";
            }
            if (_SkipPublisherCheck)
            {
                imageCaptureApp.StartInfo.Arguments += "/SKIPPUBLISHERCHECK ";
            }
            imageCaptureApp.StartInfo.Arguments += fromImagePal ? "/FROMIMAGEPAL" : "\"" + _OutputFile + "\"";
            imageCaptureApp.OutputDataReceived += new DataReceivedEventHandler(imageCaptureApp_OutputDataReceived);


            try
            {
                if (imageCaptureApp.Start())
                {
                    if (fromImagePal)
                    {
                        NamedPipeClientStream pipeStream;
                        pipeStream = new NamedPipeClientStream(".", "HPImagePalPipe", PipeDirection.In);
                        // Waits up to 5000 ms for the tool to open the pipe; a timeout throws, is
                        // caught below and becomes LastError.
                        pipeStream.Connect(5000);
                        // The pipe carries UTF-16 little-endian text, so lines are decoded with
                        // Encoding.Unicode.
                        pipeStreamReader = new StreamReader(pipeStream, Encoding.Unicode);
                        _OutXML = new StringBuilder(OUT_XML_INIT_CAPACITY);
                    }
                    Utilities.SendNoninteractiveProgressMessage(Strings.ANALYZING_TARGET, NONINTERACTIVE_STEP);

                    // Both redirected streams are read asynchronously; with no ErrorDataReceived
                    // handler attached, stderr lines are read and dropped.
                    imageCaptureApp.BeginOutputReadLine();
                    imageCaptureApp.BeginErrorReadLine();

                    int progressCnt = 0;
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    while (!imageCaptureApp.HasExited)
                    {
                        if (CancellationPending)
                        {
                            imageCaptureApp.Kill();
                            WorkEventArgs.Cancel = true;
                            break;
                        }

                        // Besides the message sent before the loop, at most eight more "analyzing"
                        // messages go out, one per interval of more than 500 ms.
                        if (progressCnt < 8 && stopwatch.ElapsedMilliseconds > 500)
                        {
                            Utilities.SendNoninteractiveProgressMessage(Strings.ANALYZING_TARGET, NONINTERACTIVE_STEP);

                            stopwatch.Reset();
                            stopwatch.Start();
                            progressCnt++;
                        }

                        // ReadLine blocks until the tool writes a line or closes the pipe, so in
                        // pipe mode the loop advances at the pace of the pipe data. Empty lines
                        // and the end-of-stream null are not appended.
                        if (pipeStreamReader != null && !(string.IsNullOrEmpty(strLine = pipeStreamReader.ReadLine())))
                        {
                            _OutXML.AppendLine(strLine);
                        }
                    }
                    Utilities.SendNoninteractiveProgressMessage(Strings.TARGET_ANALYZED, NONINTERACTIVE_STEP);

                    if (pipeStreamReader != null)
                    {
                        // Once the process has exited, any lines still buffered in the pipe are
                        // drained, unless the job was cancelled.
                        while (!WorkEventArgs.Cancel && (strLine = pipeStreamReader.ReadLine()) != null)
                        {
                            if (strLine.Length > 0)
                            {
                                _OutXML.AppendLine(strLine);
                            }
                        }
                        pipeStreamReader.Close();
                        pipeStreamReader.Dispose();
                        pipeStreamReader = null;
                    }

                    ExitCode = imageCaptureApp.ExitCode;
                    ReportProgress(100, Strings.COMPLETED);

                    // Throwing here sends the unsupported-platform text through the catch below
                    // into LastError, while ExitCode keeps the value 5.
                    if (ExitCode == EXIT_CODE_UNSUPPORTED_PLATFORM)
                    {
                        throw new Exception(Strings.APP_MSG_UNSUPPORTED_PLATFORM);
                    }
                }

            }
            catch (Exception ex)
            {
                LastError = ex.Message;
            }
            imageCaptureApp.Dispose();
            imageCaptureApp = null;
        }

        public static bool IsStringHexFormat(string data)
        {
            // The whole string must be hex digits; \Z also allows one trailing newline, and an
            // empty string does not match.
            return Regex.IsMatch(data, @"\A[0-9a-fA-F]+\Z");
        }

        public static byte[] StringToByteArray(string hex)
        {

            if (hex.IsNotNullOrEmpty())
            {
                if (!IsStringHexFormat(hex))
                {
                    // If hex input is not in hexadecimal format, return the original string as a byte array directly.
                    return hex.ToByteArray();
                }
                // Every even index starts a two-digit pair parsed as base 16, so "48656C" gives {
                // 0x48, 0x65, 0x6C }.
                return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
            }

            return new byte[] { };
        }

        void imageCaptureApp_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                // Percent is line count × 100 / 1000, so the 500th line reports 50%. Lines
                // containing "Error:" in any case are not reported.
                if (_LineOutput > 2) // Skip version bar and blank line
                {
                    string hex = e.Data.Trim();
                    if (!hex.Contains("Error:", StringComparison.CurrentCultureIgnoreCase))
                    {
                        byte[] bytes = StringToByteArray(hex);
                        string outString = Encoding.Unicode.GetString(bytes);
                        ReportProgress((_LineOutput * 100) / NUM_LINES_OUTPUT_ESTIMATE, outString);
                    }
                }
            }
            // The counter stops at 950, so the reported percentage never exceeds 95 before the
            // final ReportProgress(100) in DoWork.
            if (_LineOutput < NUM_LINES_OUTPUT_ESTIMATE - 50)
            {
                _LineOutput++;
            }
        }

        public StringBuilder XMLOut
        {
            get
            {
                // Stays null unless DoWork ran in pipe mode and the process started.
                return _OutXML;
            }
        }

    }

}
