/*
 * Writes timestamped, indented text lines to a log file through StreamWriter, and also works as a
 * Microsoft.Extensions.Logging ILogger by mapping the Error, Information and Debug levels onto its
 * own Error, WriteLine and Verbose methods. InitializeDefault builds the shared Default instance.
 * It falls back to a logger over a null stream when no app name is given or the file cannot be
 * opened. The indent level is a single counter that Indent, Error, HandledException and Verbose
 * raise and lower around their writes, and each line they write passes through the WriteLine
 * override that applies it.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;

using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class Logger : StreamWriter, ILogger
    {
        /// <summary>
        /// Placed before the indentation when LogDate is true, so the message text starts after the
        /// trailing " -- " separator.
        /// </summary>
        private const string DATE_FORMAT = "MM/dd/yyyy hh:mm:ss -- ";
        private const string DEFAULT_EXT = ".log";
        /// <summary>
        /// Spaces per indent level; a level of 2 gives 8 leading spaces.
        /// </summary>
        private const int TAB = 4;

        /// <summary>
        /// Current indent level; Indent(false) stops at zero, while Error, HandledException and
        /// Verbose undo their own raises before returning.
        /// </summary>
        private int _Indention;

        /// <summary>
        /// Writes to a null stream with LogDate left false, so anything written to it is discarded.
        /// </summary>
        public static Logger NullLogger = new Logger();

        /// <summary>
        /// Stays null until InitializeDefault is called.
        /// </summary>
        public static Logger Default { get; private set; }

        public bool LogDate { get; set; }

        /// <summary>
        /// An empty appName gives a null-stream logger without touching the file system; otherwise
        /// err carries the exception message if the log file could not be opened.
        /// </summary>
        public static bool InitializeDefault(string appName, out string err, bool append = false, string logFolder = null)
        {
            err = string.Empty;
            if (string.IsNullOrEmpty(appName))
            {
                Default = new Logger();
            }
            else
            {
                Default = InitializeLog(appName, out err, append, logFolder);
            }
            return Default != null;
        }

        /// <summary>
        /// Picks the folder in this order: the given logFolder, then the folder
        /// CfgSettings.GetLogFolder reports (it is handed the download folder only when that came
        /// from the command line), then the temp folder. Any exception is caught into err, and a
        /// null-stream logger is returned in place of a file logger.
        /// </summary>
        private static Logger InitializeLog(string appName, out string err, bool append = false, string logFolder = null)
        {
            err = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(logFolder))
                {
                    string downloadFolder = CfgSettings.Default.IsDownloadFolderFromCmdLine ? Settings.Default.DownloadFolder : null;
                    if (!CfgSettings.Default.GetLogFolder(out logFolder, true, !string.IsNullOrEmpty(downloadFolder), downloadFolder))
                    {
                        logFolder = Path.GetTempPath();
                    }
                }
                if (string.IsNullOrEmpty(appName))
                {
                    appName = Path.GetRandomFileName();
                }
                // An appName of "Tool" gives Tool.log in the chosen folder; append false truncates
                // an existing file.
                return new Logger(Path.Combine(logFolder, appName + DEFAULT_EXT), append);
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            return new Logger();
        }

        /// <summary>
        /// AutoFlush pushes every line to the file as soon as it is written.
        /// </summary>
        private Logger(string filePath, bool append = true) : base(filePath, append)
        {
            AutoFlush = true;
            LogDate = true;
        }

        private Logger() : base(StreamWriter.Null.BaseStream)
        {
        }


        public void Indent(bool indent = true)
        {
            if (indent)
            {
                _Indention++;
            } 
            else
            {
                if (_Indention > 0)
                {
                    _Indention--;
                }
            }
        }
        /// <summary>
        /// Trace: at level 1 with LogDate true, "done" becomes the date prefix, four spaces, then
        /// "done".
        /// </summary>
        public override void WriteLine(string value)
        {
            string strDate = String.Empty;
            string strIndent = String.Empty;

            if (_Indention > 0)
            {
                strIndent = new String(' ', _Indention * TAB);
            }

            if (LogDate)
            {
                strDate = DateTime.Now.ToString(DATE_FORMAT);
            }
            base.WriteLine(strDate + strIndent + value);
        }

        /// <summary>
        /// The indent is raised for this one line and then restored.
        /// </summary>
        public void Error(string message, bool indent = false)
        {
            if (indent)
            {
                _Indention++;
            }

            WriteLine("ERROR: " + message);

            if (indent)
            {
                _Indention--;
            }
        }

#region Exception
        /// <summary>
        /// With indent true and a starting level of 0, the message is written at level 1 and the
        /// type at level 2. The web or argument details and the stack trace follow at level 1, and
        /// the level ends back at 0.
        /// </summary>
        public void HandledException(Exception ex, bool indent = false)
        {
            if (indent)
            {
                _Indention++;
            }

            WriteLine("Exception (Handled): " + ex.Message);

            if (indent)
            {
                _Indention++;
            }

            WriteLine(string.Format("Exception type {0}", ex.GetType()));

            if (indent)
            {
                _Indention--;
            }

            // An HTTP response yields its status description and code; any other WebException
            // reports only its Status value.
            if (ex is System.Net.WebException webEx)
            {
                if (webEx.Response is System.Net.HttpWebResponse webRsp)
                {
                    WriteLine("Response status description: " + webRsp.StatusDescription);
                    WriteLine(string.Format("Response status code: {0}", webRsp.StatusCode));
                }
                else
                {
                    WriteLine(string.Format("Status: {0}", webEx.Status));
                }
            }
            else if (ex is ArgumentException argEx)
            {
                WriteLine("Message - " + argEx.Message);
                WriteLine("ParamName - " + argEx.ParamName);
            }


            WriteLine("Stack Trace: " + ex.StackTrace);

            if (indent)
            {
                _Indention--;
            }
        }
#endregion

#region VERBOSE

        /// <summary>
        /// Writes only when both the VerboseLog and Debug settings are true; otherwise nothing
        /// happens, including the indent change.
        /// </summary>
        public void Verbose(string s, bool indent = false)
        {
             if (Settings.Default.VerboseLog && Settings.Default.Debug)
             {
                if (indent)
                {
                    _Indention++;
                }

                WriteLine("VERBOSE: " + s);

                if (indent)
                {
                    _Indention--;
                }
            }
        }

        /// <summary>
        /// Only Error, Information and Debug are written; other levels are dropped and eventId is
        /// unused. IsEnabled is not consulted, so Error and Information lines are written even with
        /// Debug off, while Debug lines still go through the settings check in Verbose.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (logLevel == LogLevel.Error )
            {
                Error(formatter(state, exception));
            } 
            else if (logLevel == LogLevel.Information)
            {
                WriteLine(formatter(state, exception));
            }
            else if (logLevel == LogLevel.Debug)
            {
                Verbose(formatter(state, exception));
            }
        }

        /// <summary>
        /// Information and Error count as enabled only in Debug mode, and Debug only when verbose
        /// logging is also on; every other level reports disabled.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Information:
                case LogLevel.Error:
                    return Settings.Default.Debug;
                case LogLevel.Debug:
                    return Settings.Default.Debug && Settings.Default.VerboseLog;
                default:
                    return false;
            }
        }
        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }
#endregion

    }
}
