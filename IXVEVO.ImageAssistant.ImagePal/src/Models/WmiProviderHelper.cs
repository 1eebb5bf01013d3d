/*
 * Collects the outcome of the latest operation into a SoftPaqViewReport and, in silent mode,
 * writes that report as JSON (optionally also XML) into the configured report folder. The
 * constructor creates the report, sets the default file name and subscribes to
 * OperationStatusMessage, so each message updates the last-operation fields and overall data, and
 * for end-of-analysis, download, extract and install messages also adds recommendations or a
 * single SoftPaq. InitializeBaseOnAppParam must run before saving; until then _reportFolder and
 * _hpiaOperation are null. WriteBeforeExit is the exit point that stamps the exit code and saves.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using System.Collections.Generic;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.IO;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;
using System;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    public class WmiProviderHelper
    {
        /// <summary>
        /// Report file name without extension; ".json" or ".xml" is appended only when saving.
        /// </summary>
        private string _filename;
        /// <summary>
        /// Operation label set by InitializeBaseOnAppParam and passed into every SetOverallData and
        /// SetMinimalData call; it stays empty unless the run is silent and is either an analyze
        /// workflow or a force install.
        /// </summary>
        private string _hpiaOperation;

        private string _reportFolder;

        private SoftPaqViewReport _data;

        public const string ANALYZE_ACTION_DOWNLOAD = "Analyze Action Download";
        public const string ANALYZE_ACTION_EXTRACT = "Analyze Action Extract";
        public const string ANALYZE_ACTION_INSTALL = "Analyze Action Install";
        public const string ANALYZE_ACTION_INVALID = "Analyze Action Invalid";
        public const string ANALYZE_ACTION_LIST = "Analyze Action List";
        public const string INVALID_COMMAND = "Invalid Command";
        public const string VERIFY_SOFTPAQ = "Verify SoftPaq";
        public const string FORCE_INSTALL = "Force Install";

        /// <summary>
        /// WriteBeforeExit writes nothing while this is still Unknown, so at least one message or
        /// SetNewLastOperation call must happen first.
        /// </summary>
        public SubOperationType LastOperation;
        public LastOperationStatusType LastOperationStatus { get; set; }
        public string LastOperationStatusDescription { get; set; }

        public WmiProviderHelper()
        {
            _data = new SoftPaqViewReport();
            _filename = GetDefaultName();
            LastOperation = SubOperationType.Unknown;
            // Each OperationStatusMessage sent through the default messenger from now on is routed
            // to HandleOperationStatusMessage.
            WeakReferenceMessenger.Default.Register<OperationStatusMessage>(this, HandleOperationStatusMessage);
        }
        public static string GetDefaultName()
        {
            // Generate a report filename.
            var key = new TR.TRKey(true);
            return (key.ProductName);
        }

        public void InitializeBaseOnAppParam()
        {
            // Initialize the report folder and the name of the operation to report
            string path;
            CfgSettings.Default.GetReportFolder(out path);
            _reportFolder = path;

            _hpiaOperation = string.Empty;
            // A verify path takes precedence over ForceInstall, which takes precedence over the
            // action mapping. For example, a silent run with ForceInstall set and no
            // SPPathToVerify gets FORCE_INSTALL whatever the workflow is.
            if ((AppParam.Operation == TR.WorkFlowType.AnalyzeImage || Properties.Settings.Default.ForceInstall) && Properties.Settings.Default.Silent)
            {
                if (AppParam.SPPathToVerify.IsNotNullOrEmpty())
                {
                    _hpiaOperation = VERIFY_SOFTPAQ;
                }
                else if (Properties.Settings.Default.ForceInstall)
                {
                    _hpiaOperation = FORCE_INSTALL;
                }
                else
                {
                    // JobOperation.Invalid maps to ANALYZE_ACTION_INVALID, while any action not
                    // listed here falls to INVALID_COMMAND.
                    switch (AppParam.Action)
                    {
                        case ViewModels.Solutions.JobOperation.DownloadOnly:
                            _hpiaOperation = ANALYZE_ACTION_DOWNLOAD;
                            break;
                        case ViewModels.Solutions.JobOperation.DownloadAndExtract:
                            _hpiaOperation = ANALYZE_ACTION_EXTRACT;
                            break;
                        case ViewModels.Solutions.JobOperation.DownloadAndInstall:
                            _hpiaOperation = ANALYZE_ACTION_INSTALL;
                            break;
                        case ViewModels.Solutions.JobOperation.Invalid:
                            _hpiaOperation = ANALYZE_ACTION_INVALID;
                            break;
                        case ViewModels.Solutions.JobOperation.None:
                            _hpiaOperation = ANALYZE_ACTION_LIST;
                            break;
                        default:
                            _hpiaOperation = INVALID_COMMAND;
                            break;
                    }
                }
            }
        }

        public void SetFileName(string filename)
        {
            _filename = filename;
        }

        public void SetProductName(string productName)
        {
            _data.SetProductName(productName);
        }

        /// <summary>
        /// The overall data is refreshed from the view models on every message, before the
        /// operation type is checked.
        /// </summary>
        private void HandleOperationStatusMessage(object recipient, OperationStatusMessage message)
        {
            LastOperation = message.Operation;
            LastOperationStatus = message.OperationStatus;
            LastOperationStatusDescription = message.OperationStatusDescription;

            var locator = ViewModelLocator.Locator;
            var summary = locator.SummaryAnalyzeImage;

            _data.SetOverallData(summary.OverallQuality, locator.AnalyzeImageSecurity.SecurityCenter, _hpiaOperation, this);

            // Only these four operations add report rows. A workflow takes precedence over a
            // single SoftPaq, and a message carrying neither adds nothing.
            if (message.Operation == SubOperationType.EndAnalyze ||
                message.Operation == SubOperationType.DownloadSoftpaq ||
                message.Operation == SubOperationType.ExtractSoftpaq ||
                message.Operation == SubOperationType.InstallSoftpaq)
            {
                if (message.Workflow.IsNotNull())
                {
                    _data.AddRecommendations(message.Operation, message.Workflow.RecommendationsViewModel.Recommendations, AppParam.Selections, AppParam.Categories, AppParam.SubCategories);
                }
                else if (message.SolutionSoftpaq.IsNotNull())
                {
                    _data.AddSoftPaq(message.Operation, message.SolutionSoftpaq, AppParam.Selections, AppParam.Categories);
                }

            }

        }
        /// <summary>
        /// Records an operation without a message and refreshes only the minimal report data, so no
        /// view-model data is read.
        /// </summary>
        public void SetNewLastOperation(SubOperationType operation, LastOperationStatusType status = LastOperationStatusType.Unknown, string description = "")
        {
            LastOperation = operation;
            LastOperationStatus = status;
            LastOperationStatusDescription = description;

            _data.SetMinimalData(_hpiaOperation, this);
        }
        /// <summary>
        /// The exit code is set before saving so that it is part of the written file.
        /// </summary>
        public void WriteBeforeExit(bool alsoSaveXml = false)
        {
            // Build the JSON report file for the completed operation.
            if (Properties.Settings.Default.Silent && LastOperation != SubOperationType.Unknown)
            {
                _data.SetExitCode();

                SaveHppaJSON(_reportFolder, _filename);
                if (alsoSaveXml)
                    SaveHppaXML(_reportFolder, _filename);
            }
        }

        /// <summary>
        /// The parameter is reused to hold the full target path. Failures are logged and rethrown,
        /// so the caller still sees the exception.
        /// </summary>
        public void SaveHppaJSON(string reportFolder, string filename)
        {
            Logger.Default.WriteLine("Saving recommended SoftPaqs as JSON started");

            reportFolder = Path.Combine(reportFolder, filename + ".json");
            try
            {
                _data.WriteAsJson(reportFolder);
                Logger.Default.WriteLine("Saving recommendations as JSON completed");
            }
            catch (Exception e)
            {
                Logger.Default.HandledException(e);
                throw;
            }
        }

        /// <summary>
        /// Follows the same path-building and log-then-rethrow pattern as SaveHppaJSON, with an
        /// ".xml" extension.
        /// </summary>
        public void SaveHppaXML(string reportFolder, string filename)
        {
            Logger.Default.WriteLine("Saving recommended SoftPaqs as XML started");

            reportFolder = Path.Combine(reportFolder, filename + ".xml");
            try
            {
                _data.WriteAsXml(reportFolder);
                Logger.Default.WriteLine("Saving recommendations as XML completed");
            }
            catch (Exception e)
            {
                Logger.Default.HandledException(e);
                throw;
            }
        }
    }
}
