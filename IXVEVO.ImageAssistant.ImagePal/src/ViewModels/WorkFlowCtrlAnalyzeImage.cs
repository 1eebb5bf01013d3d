using System;
using System.IO;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The Analyze Image workflow: compares a target configuration (this computer, or a capture
    /// file) with a reference (the vendor's for the target's platform and OS, this computer, or
    /// a file) and shows what the target needs.
    /// </summary>
    public class WorkFlowCtrlAnalyzeImage : WorkFlowCtrl
    {
        /// <summary>
        /// The name of the workflow's results expander in the main window.
        /// </summary>
        public const string EXPANDER_NAME = "AnalyzeImageResultsExpander";

        public WorkFlowCtrlAnalyzeImage(Window mainWindow) : base(mainWindow, WorkFlowType.AnalyzeImage, EXPANDER_NAME)
        {
        }

        public override WfBaseViewModel WorkflowViewModel => Locator.WfAnalyzeImageViewModel;
        public override SummaryBaseViewModel SummaryViewModel => Locator.SummaryAnalyzeImage;
        public override RecommendationsBaseViewModel RecommendationsViewModel => Locator.RecommendationsAnalyzeImage;
        public override AdvisoriesBaseViewModel AdvisoriesBaseViewModel => Locator.AnalyzeImageAdvisoriesBase;
        public override DriversViewModel DriversViewModel => Locator.AnalyzeImageDrivers;
        public override SecurityViewModel SecurityViewModel => Locator.AnalyzeImageSecurity;
        public override FirmwareViewModel FirmwareViewModel => Locator.AnalyzeImageFirmware;
        public override BiosSettingsViewModel BiosSettingsViewModel => Locator.AnalyzeImageBiosSettings;
        public override QfeViewModel QfeViewModel => Locator.AnalyzeImageQfes;
        public override SoftwareViewModel SoftwareViewModel => Locator.AnalyzeImageSoftware;

        /// <summary>
        /// Whether the target of the last analysis is this computer (only then can its
        /// recommendations be installed).
        /// </summary>
        public bool IsTargetThisComputer { get; private set; }

        /// <summary>
        /// A run started with /Operation:Analyze (or /AUTOMYPC) but not silent analyses as soon
        /// as the main window is shown.
        /// </summary>
        public void ContentRendered()
        {
            if (!Settings.Default.Silent && AppParam.Operation == WorkFlowType.AnalyzeImage && WorkflowViewModel.AnalyzeCommand.CanExecute(null))
            {
                WorkflowViewModel.AnalyzeCommand.Execute(null);
            }
        }

        public override void Analyze()
        {
            var vm = (WfAnalyzeImageViewModel)WorkflowViewModel;
            var trService = (TRService)TRService.Default;
            StartAnalysis();

            // The target
            var targetSource = TargetSource(vm, out string targetPath);
            IsTargetThisComputer = targetSource == TRConfiguration.Source.ThisComputer;
            StreamReader target = GetConfiguration(trService, targetSource, targetPath, true);
            if (target == null)
            {
                return;
            }
            if (!trService.IsValid(target, out string error) || !Read(trService, true, targetSource, target, out error))
            {
                FailAnalysis(error, ExitCodeType.TargetFileInvalid);
                return;
            }
            Rewind(target);
            TRKey.Get(target, out TRKey targetKey, WorkFlowType.AnalyzeImage);
            OperationStatusMessage.Send(SubOperationType.Initialize, LastOperationStatusType.Success, Strings.TARGET_ANALYZED, this);

            // The reference, with its solutions
            Solutions.Clear();
            StreamReader advisories = null;
            var referenceSource = ReferenceSource(vm, out string referencePath);
            StreamReader reference;
            if (referenceSource == TRConfiguration.Source.HPDotCom)
            {
                var references = GetReferences(new[] { targetKey }, out StreamReader[] cds);
                reference = references?[0];
                advisories = cds[0];
                if (reference == null)
                {
                    FailAnalysis(Strings.APP_MSG_HPDOTCOM_CONFIGNOTFOUND, ExitCodeType.ReferenceFileOpenFailed);
                    return;
                }
                OperationStatusMessage.Send(SubOperationType.DownloadReferenceFile, LastOperationStatusType.Success, Strings.COMPLETED, this);
            }
            else
            {
                reference = GetConfiguration(trService, referenceSource, referencePath, false);
                if (reference == null)
                {
                    return;
                }
            }
            if (!trService.IsValid(reference, out error) || !Read(trService, false, referenceSource, reference, out error))
            {
                FailAnalysis(error, ExitCodeType.ReferenceFileInvalid);
                return;
            }
            Rewind(reference);
            TRKey.Get(reference, out TRKey referenceKey, WorkFlowType.Unknown);
            if (!trService.CanCompare(targetKey, referenceKey, Strings.ERR_CANNOT_COMPARE_FMT, out error))
            {
                FailAnalysis(error, ExitCodeType.ReferenceFileInvalid);
                return;
            }
            // The vendor has no reference for the target's OS release: its generic one was used.
            UsingGenericOs = trService.ReferenceGeneralInfo.FromHP &&
                             string.IsNullOrEmpty(referenceKey.ReleaseId) && string.IsNullOrEmpty(referenceKey.DisplayVersion) &&
                             !(string.IsNullOrEmpty(targetKey.ReleaseId) && string.IsNullOrEmpty(targetKey.DisplayVersion));
            if (KnowledgeBase.Items != null)
            {
                Solutions.SoftpaqOverridesFromKB();
            }

            DetailFileInformation = LoadDetailFileInformation(reference, targetKey);
            if (!CompareConfigurations(target, reference, advisories))
            {
                return;
            }

            LastXmlTarget = ReadAll(target);
            LastXmlReference = ReadAll(reference);
            CompleteAnalysis();
        }

        /// <summary>
        /// Recommendations are made only against the vendor's reference, and the QFE tab is shown
        /// only against another one.
        /// </summary>
        protected override bool ShowsTab(TRResultsViewModel tab)
        {
            if (tab is QfeViewModel)
            {
                return !TRService.Default.ReferenceGeneralInfo.FromHP;
            }
            return base.ShowsTab(tab);
        }

        public override string DefaultReportName()
        {
            string name = TRKey.AnalysisTarget?.SystemID;
            return string.IsNullOrEmpty(name) ? base.DefaultReportName() : $"{name}_{DateTime.Now:yyyyMMdd_HHmmss}";
        }

        /// <summary>
        /// The source the target is read from: the chosen entry, else the typed text (a file
        /// path, given by /TargetFile in a silent run).
        /// </summary>
        private static TRConfiguration.Source TargetSource(WfAnalyzeImageViewModel vm, out string path)
        {
            path = vm.TargetText;
            if (vm.TargetSelectedIndex >= 0 && vm.TargetSelectedIndex < vm.TargetSources.Count)
            {
                var info = vm.TargetSources[vm.TargetSelectedIndex];
                if (info.Id != TRConfiguration.Source.Folder)
                {
                    path = info.Name;
                    return info.Id;
                }
            }
            return string.Equals(path, Strings.CONFIGURATION_SOURCE_THIS_COMPUTER, StringComparison.OrdinalIgnoreCase)
                ? TRConfiguration.Source.ThisComputer : TRConfiguration.Source.FilePath;
        }

        /// <summary>
        /// The source the reference is read from: the vendor's (also from the offline
        /// repository), this computer, or a file (the chosen entry, else the typed text, given by
        /// /ReferenceFile in a silent run).
        /// </summary>
        private static TRConfiguration.Source ReferenceSource(WfAnalyzeImageViewModel vm, out string path)
        {
            path = vm.ReferenceText;
            if (Settings.Default.UseRepository)
            {
                return TRConfiguration.Source.HPDotCom;
            }
            if (vm.ReferenceSelectedIndex >= 0 && vm.ReferenceSelectedIndex < vm.ReferenceSources.Count)
            {
                var info = vm.ReferenceSources[vm.ReferenceSelectedIndex];
                if (info.Id != TRConfiguration.Source.Folder)
                {
                    path = info.Name;
                    return info.Id;
                }
            }
            if (string.Equals(path, Strings.CONFIGURATION_SOURCE_FROM_HP, StringComparison.OrdinalIgnoreCase))
            {
                return TRConfiguration.Source.HPDotCom;
            }
            return string.Equals(path, Strings.CONFIGURATION_SOURCE_THIS_COMPUTER, StringComparison.OrdinalIgnoreCase)
                ? TRConfiguration.Source.ThisComputer : TRConfiguration.Source.FilePath;
        }

        /// <summary>
        /// A configuration captured from this computer, the vendor's of this computer, or read
        /// from a file.
        /// </summary>
        private StreamReader GetConfiguration(TRService trService, TRConfiguration.Source source, string path, bool isTarget)
        {
            switch (source)
            {
                case TRConfiguration.Source.ThisComputer:
                    return trService.GetThisComputerConfig();
                case TRConfiguration.Source.HPDotCom:
                    return GetReferences(new[] { TRKey.ThisComputer }, out _)?[0];
                default:
                    if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                    {
                        FailAnalysis($"{path}: {Strings.ERROR_INVALID_CONFIG_XML}", isTarget ? ExitCodeType.TargetFileOpenFailed : ExitCodeType.ReferenceFileOpenFailed);
                        return null;
                    }
                    return ReadConfigurationFile(path, isTarget);
            }
        }

        private static bool Read(TRService trService, bool isTarget, TRConfiguration.Source source, StreamReader xml, out string error)
        {
            Rewind(xml);
            return trService.XmlGeneralInfo(isTarget, source, xml, out error, out _);
        }

        /// <summary>
        /// The files the reference's SoftPaqs install, checked on this computer when it is the
        /// target; the analysis goes on without them when they cannot be had.
        /// </summary>
        private DetailFileInformationCollection LoadDetailFileInformation(StreamReader reference, TRKey targetKey)
        {
            try
            {
                Rewind(reference);
                var collection = DetailFileInformationAnalyzer.LoadFromReferenceFile(reference, DetailFileInformationAnalyzer.BuildTargetOSTag(targetKey));
                if (IsTargetThisComputer && collection != null && collection.FileCount > 0)
                {
                    DetailFileInformationAnalyzer.CheckFilesOnTargetSystem(collection);
                }
                return collection;
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine("Analyze: continuing without DetailFileInformation. Reason: {0}", ex.Message);
                return null;
            }
            finally
            {
                Rewind(reference);
            }
        }
    }
}
