using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Base of the view models of the result tabs: whether the tab is shown and has data, and
    /// the compare filter and search text its grid is filtered by.
    /// </summary>
    public abstract class TRBaseViewModel : ObservableRecipient
    {
        private Visibility _uiVisibility = Visibility.Collapsed;
        private Visibility _contentVisibility = Visibility.Collapsed;
        private bool _hasData;
        private bool _isSelected;
        private CompareFilter _filter = new CompareFilter();
        private string _lastSearchText = string.Empty;

        /// <summary>
        /// Without noCommands the tab's filter, search and export commands are made; a view model
        /// that handles those itself passes true.
        /// </summary>
        protected TRBaseViewModel(bool noCommands)
        {
            if (!noCommands)
            {
                FilterChangedCommand = new RelayCommand(OnFilterChanged);
                SearchCommand = new RelayCommand<string>(OnSearch);
                ExportToCsvCommand = new RelayCommand(OnExportToCsv);
            }
        }

        public ICommand FilterChangedCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand ExportToCsvCommand { get; }

        /// <summary>
        /// Whether the tab is shown.
        /// </summary>
        public Visibility UiVisibility
        {
            get => _uiVisibility;
            set => SetProperty(ref _uiVisibility, value);
        }

        /// <summary>
        /// Whether the tab's results are shown (the tab may be shown without them).
        /// </summary>
        public Visibility ContentVisibility
        {
            get => _contentVisibility;
            set => SetProperty(ref _contentVisibility, value);
        }

        public bool HasData
        {
            get => _hasData;
            set => SetProperty(ref _hasData, value);
        }

        /// <summary>
        /// Whether the tab is the selected one.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public CompareFilter Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        /// <summary>
        /// The text searched for last ("" for none).
        /// </summary>
        public string LastSearchText
        {
            get => _lastSearchText;
            private set => SetProperty(ref _lastSearchText, value ?? string.Empty);
        }

        /// <summary>
        /// Whether a search is applied together with the compare filter (OnFilterChanged) rather
        /// than on its own.
        /// </summary>
        public bool UseFilterChangedOnSearch { get; set; }

        /// <summary>
        /// Shows the rows the row filter lets through.
        /// </summary>
        public abstract void SetDisplayData(string filters);

        public abstract void OnExportToCsv();

        /// <summary>
        /// Applies the compare filter.
        /// </summary>
        protected virtual void OnFilterChanged()
        {
            SetDisplayData(Filter?.Generate(null));
        }

        private void OnSearch(string text)
        {
            LastSearchText = text;
            if (UseFilterChangedOnSearch)
            {
                OnFilterChanged();
            }
        }
    }
}
