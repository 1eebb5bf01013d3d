/*
 * Holds the analyze-image workflow's choice of reference configuration: a source list seeded from
 * TRConfiguration.Sources, the selected index, and the reference text. The constructor picks a
 * starting reference from the command-line file or from the default index. Each selection change
 * logs the target and reference and records them as the last operation through the app's WMI
 * helper.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    using Common;
    using Common.TR;
    using Properties;
    using Resources;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    public class WfAnalyzeImageViewModel : WfBaseViewModel
    {
        private const TRConfiguration.Source DefaultReferenceSource = TRConfiguration.Source.HPDotCom;
        private string _referenceText;
        public List<TRConfiguration.Info> ReferenceSources { get; }
        ///////////////////////////////////////////////////////////////////////

        public ICommand ReferenceConfigurationChangedCommand { get; }
        public ICommand ReferenceConfigurationLostFocusCommand { get; }

        /////////////////////////////////////////////////////////////////////
        private int _referenceSelectedIndex = 2;

        public WfAnalyzeImageViewModel()
        {
            CanAnalyze = true;
            ReferenceConfigurationChangedCommand = new RelayCommand(OnReferenceConfigurationChanged);
            ReferenceConfigurationLostFocusCommand = new RelayCommand(OnReferenceConfigurationLostFocus);

            ReferenceSources = new List<TRConfiguration.Info>();
            ReferenceSources.AddRange(TRConfiguration.Sources);

            // A path that is given but missing is logged, and the constructor stops, skipping
            // OnReferenceConfigurationChanged; ReferenceText stays null.
            if (!string.IsNullOrEmpty(AppParam.ReferenceFilePath) && !File.Exists(AppParam.ReferenceFilePath))
            {
                //invalid input reference file
                Logger.Default.Error($"The reference file {AppParam.ReferenceFilePath} is invalid. Error code = " +
                                     $"{ExitCodeType.ReferenceFileViaCommandLineInvalidPath}");
                return;
            }

            if (!string.IsNullOrEmpty(AppParam.ReferenceFilePath))
            {
                // Interactive runs append the file and select it: with four sources the list grows
                // to five and the index becomes 4. Silent runs clear the selection and set
                // ReferenceText directly. Neither path logs or updates WMI.
                if (!Settings.Default.Silent)
                {
                    ReferenceSources.Add(new TRConfiguration.Info(TRConfiguration.Source.FilePath, AppParam.ReferenceFilePath));
                    ReferenceSelectedIndex = ReferenceSources.Count - 1;
                }
                else
                {
                    ReferenceSelectedIndex = -1;
                    ReferenceText = AppParam.ReferenceFilePath;
                }

                return;
            }

            OnReferenceConfigurationChanged();
        }

        protected override void OnAnalyze()
        {
            // Notify WfAnalyzeImageTabViewModel for result aggregation
            Messenger.Send(new AnalyzeTriggeredMessage(WorkFlowType.AnalyzeImage));

            IsExpanderExpanded = false;
        }

        public string ReferenceText
        {
            get => _referenceText;
            set => SetProperty(ref _referenceText, value);
        }

        public int ReferenceSelectedIndex
        {
            get => _referenceSelectedIndex;
            set => SetProperty(ref _referenceSelectedIndex, value);
        }

        private void OnReferenceConfigurationChanged()
        {
            if (ReferenceSelectedIndex >= 0)
            {
                TRConfiguration.Info item = ReferenceSources[ReferenceSelectedIndex];

                // A chosen file replaces any earlier FilePath entry, leaving exactly one, which
                // becomes the selection.
                if (item.Id == TRConfiguration.Source.Folder) // Browse for a reference file
                {
                    string path = FileDialog.GetConfigurationFile(null);
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        ReferenceSources.RemoveAll(i => i.Id == TRConfiguration.Source.FilePath);
                        ReferenceSources.Add(new TRConfiguration.Info(TRConfiguration.Source.FilePath, path));
                        ReferenceSelectedIndex = ReferenceSources.Count - 1;
                    }
                    else
                    {
                        // Restore to the last item before clicking on "Folder" item
                        int newIndex = -1;
                        // On cancel, this reselects the entry whose Name equals ReferenceText. The
                        // loop does not break, so the last match wins; with no match the index
                        // becomes -1.
                        for (int i = 0; i < ReferenceSources.Count; i++)
                        {
                            if (ReferenceSources[i].Name == ReferenceText)
                            {
                                newIndex = i;
                            }
                        }

                        ReferenceSelectedIndex = newIndex;
                    }
                }
                else
                {
                    ReferenceText = item.Name;
                }
            }
            else
            {
                ReferenceText = null;
            }


            // Read through GetReferenceText, so when UseRepository is set the log and the WMI
            // record show the repository path.
            string target = Strings.LIST_HDR_TARGET_CONFIG2 + ": '" + this.TargetText + "'";
            string reference = Strings.LIST_HDR_REFERENCE_CONFIG2 + ": '" + this.GetReferenceText() + "'";


            Logger.Default.WriteLine(target ?? "");
            Logger.Default.WriteLine(reference ?? "");
             ((App)Application.Current).WmiProviderHelper.SetNewLastOperation(SubOperationType.Initialize, LastOperationStatusType.Unknown, target + ";" + reference);
        }

        private void OnReferenceConfigurationLostFocus()
        {
            // Resets only an empty reference, selecting the first HPDotCom entry, if any;
            // ReferenceText itself is unchanged.
            if (string.IsNullOrWhiteSpace(ReferenceText))
            {
                for (int i = 0; i < ReferenceSources.Count; i++)
                {
                    if (ReferenceSources[i].Id == DefaultReferenceSource)
                    {
                        ReferenceSelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public override bool SkipInternetCheck()
        {
            // When specify network path, no check needed
            string reference = GetReferenceText();
            // The && order keeps Contains, which is case-sensitive, from running on a null
            // reference.
            return (reference.IsNotNullOrEmpty() && TargetText.IsNotNullOrEmpty() && !reference.Contains(Strings.CONFIGURATION_SOURCE_FROM_HP));
        }

        public string GetReferenceText()
        {
            if (Settings.Default.UseRepository)
            {
                return Settings.Default.OfflineRepositoryPath;
            }

            return ReferenceText;
        }

    }
}
