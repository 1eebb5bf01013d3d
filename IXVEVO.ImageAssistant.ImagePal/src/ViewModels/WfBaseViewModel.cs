/*
 * Base view model for workflow screens that tracks which target configuration source is selected
 * and whether analysis may run. The constructor copies TRConfiguration.Sources into TargetSources,
 * drops the last entry when settings disallow it, and appends and selects a saved target file if
 * one is stored. The three target commands keep TargetText, TargetSelectedIndex and TargetSources
 * in step as the user picks a source, browses for a file, types a path or leaves the box, and the
 * selection handler then notifies WorkflowControl. Derived classes supply the analysis by
 * overriding OnAnalyze, which AnalyzeCommand runs only while CanAnalyze is true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
	public class WfBaseViewModel : ObservableRecipient
	{
		private const TRConfiguration.Source DefaultTargetSource = TRConfiguration.Source.ThisComputer;
		private bool _canAnalyze;
		private bool _isAnalysisCompleted;
		private string _targetText;
		private int _selectedIndexTcWrkflowTabs;
        /// <summary>
        /// While true, assignments to SelectedIndexTcWrkFlowTabs are dropped, so the tab index
        /// keeps its old value and no change notification is raised.
        /// </summary>
        public bool IgnoreSelectedIndexChange;
		/// <summary>
		/// Starting at 1 makes the constructor's first TargetText the name at
		/// TRConfiguration.Sources[1], read before any entry is removed or added.
		/// </summary>
		private int _targetSelectedIndex = 1;

        public int LastSelectedTabIndex { get; set; }
        public static bool IsSupportedPlatformsTabSelected { get; set; }
        public static bool IsSupportedPlatformsShowing { get; set; }
        public WorkFlowCtrl WorkflowControl { get; set; }

        public RelayCommand ExportToCsvCommand { get; set; }
        Visibility _collapsedSummaryVisibility = Visibility.Collapsed;
        
        public List<TRConfiguration.Info> TargetSources { get; protected set; }

        public int SelectedIndexTcWrkFlowTabs
        {
            get { return _selectedIndexTcWrkflowTabs; }
            set
            {
                if (!IgnoreSelectedIndexChange)
                {
                    SetProperty(ref _selectedIndexTcWrkflowTabs, value);
                }
            }
        }

        bool _isExpanderExpanded = true;
        public bool IsExpanderExpanded
        {
            get
            {
                return _isExpanderExpanded;
            }
            set
            {
                SetProperty(ref _isExpanderExpanded, value);
            }
        }

        public Visibility CollapsedSummaryVisibility
        {
            get { return _collapsedSummaryVisibility; }
            set
            {
                SetProperty(ref _collapsedSummaryVisibility, value);
            }
        }
        Visibility _expandedSelectionVisibility;
        public Visibility ExpandedSelectionVisibility
        {
            get { return _expandedSelectionVisibility; }
            set
            {
                SetProperty(ref _expandedSelectionVisibility, value);
            }
        }
        public ICommand AnalyzeCommand { get; }
        public ICommand TargetConfigurationChangedCommand { get; }
        public ICommand TargetConfigurationLostFocusCommand { get; }
        public ICommand TargetConfigurationTextChangedCommand { get; }

        protected WfBaseViewModel()
		{
			// CanExecute reads CanAnalyze; setting CanAnalyze raises CanExecuteChanged.
			AnalyzeCommand = new RelayCommand(OnAnalyze, () => CanAnalyze);
            TargetConfigurationChangedCommand = new RelayCommand(OnTargetConfigurationChanged);
            TargetConfigurationLostFocusCommand = new RelayCommand(OnTargetConfigurationLostFocus);
            TargetConfigurationTextChangedCommand = new RelayCommand(OnTargetConfigurationTextChanged);

            TargetSources = new List<TRConfiguration.Info>();
            TargetSources.AddRange(TRConfiguration.Sources);
            TargetText = TRConfiguration.Sources[TargetSelectedIndex].Name;
            if (!Settings.Default.AllowHPDotComAsTarget)
            {
                // Only the local copy loses its final entry; TRConfiguration.Sources is unchanged.
                TargetSources.RemoveAt(TargetSources.Count - 1);
            }
            // A stored file path becomes a FilePath entry appended at the end and selected; for
            // example, with three sources kept the new entry sits at index 3 and TargetText
            // becomes that path.
            if (Settings.Default.TargetFile != string.Empty)
            {
                TargetSources.Add(new TRConfiguration.Info(TRConfiguration.Source.FilePath, Settings.Default.TargetFile));
                TargetText = Settings.Default.TargetFile;
                TargetSelectedIndex = TargetSources.Count - 1;
            }
        }

        protected virtual void OnAnalyze()
		{
            //For children
        }

		void OnTargetConfigurationChanged()
        {
            if (TargetSelectedIndex >= 0)
            {
                var info = TargetSources[TargetSelectedIndex];
                // Choosing the Folder entry opens a file dialog instead of selecting the entry
                // itself.
                if (info.Id == TRConfiguration.Source.Folder)
                {
                    var filePath = FileDialog.GetConfigurationFile(null);
                    
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        // Earlier FilePath entries are removed first, so a newly chosen file
                        // replaces the old one instead of piling up.
                        TargetSources.RemoveAll(i => i.Id == TRConfiguration.Source.FilePath);
                        TargetSources.Add(new TRConfiguration.Info(TRConfiguration.Source.FilePath, filePath));
                        TargetSelectedIndex = TargetSources.Count - 1;
                    }
                    else
                    {
                        // If the dialog is cancelled, the selection goes back to the entry whose
                        // name equals the current TargetText; the loop keeps the last match, and
                        // the index becomes -1 if nothing matches.
                        int selectedIndex = -1;
                        for (int i = 0; i < TargetSources.Count; i++)
                        {
                            if (TargetSources[i].Name == TargetText)
                            {
                                selectedIndex = i;
                            }
                        }
                        TargetSelectedIndex = selectedIndex;
                    }
                }
                else
                {
                    TargetText = info.Name;
                }
            }
            else
            {
                // A negative index means nothing is selected, so the text is cleared too.
                TargetText = null;
            }

            // Runs after every branch, so the workflow control is told of each selection change,
            // including a cancelled browse.
            WorkflowControl?.OnTargetConfigurationChanged();
        }

        void OnTargetConfigurationLostFocus()
        {
            // Leaving the box empty falls back to the first ThisComputer entry; if the list has
            // none, nothing changes.
            if (string.IsNullOrWhiteSpace(TargetText))
            {
                for (int i = 0; i < TargetSources.Count; i++)
                {
                    if (TargetSources[i].Id == TRConfiguration.Source.ThisComputer)
                    {
                        TargetSelectedIndex = i;
                        return;
                    }
                }
            }
        }

        void OnTargetConfigurationTextChanged()
        {
            var path = TargetText;
            // A typed path is adopted only when it names an existing file; it then becomes the
            // only FilePath entry and is selected.
            if (!string.IsNullOrWhiteSpace(path) && System.IO.File.Exists(path))
            {
                TargetSources.RemoveAll(i => i.Id == TRConfiguration.Source.FilePath);
                TargetSources.Add(new TRConfiguration.Info(TRConfiguration.Source.FilePath, path));
                TargetSelectedIndex = TargetSources.Count - 1;
            }
        }

        protected static ViewModelLocator Locator = ViewModelLocator.Locator;

        public static readonly object AnalyzeToken = new object();

        /// <summary>
        /// Notifying the command after the change makes bound controls query CanExecute again and
        /// enable or disable the analyze action.
        /// </summary>
        public bool CanAnalyze { get => _canAnalyze; set { SetProperty(ref _canAnalyze, value); ((RelayCommand)AnalyzeCommand).NotifyCanExecuteChanged(); } }
        public bool IsAnalysisCompleted { get => _isAnalysisCompleted; set => SetProperty(ref _isAnalysisCompleted, value); }

        public string TargetText
		{
			get => _targetText;
			set
			{
				// Assigning the BROWSE_ELLIPSIS string is ignored, so TargetText keeps the
				// previous name or path and raises no change.
				if (value != Strings.BROWSE_ELLIPSIS)
				{
					SetProperty(ref _targetText, value);
				}
			}
		}

		public int TargetSelectedIndex { get => _targetSelectedIndex; set => SetProperty(ref _targetSelectedIndex, value); }

		/// <summary>
		/// Returns false here; derived view models override it to skip the internet check.
		/// </summary>
		public virtual bool SkipInternetCheck()
		{
			return false;
		}
	}
}
