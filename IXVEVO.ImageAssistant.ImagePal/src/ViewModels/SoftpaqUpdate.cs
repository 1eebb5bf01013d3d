using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// A row of the Download SoftPaqs list: one SoftPaq of the selected products' references,
    /// with the products, platforms and operating systems it is for, and whether it is selected
    /// for download. Id is the SoftPaq number in lower case, as the recommendations name it.
    /// </summary>
    public class SoftpaqUpdate : ExtendedUpdateInfo, INotifyPropertyChanged
    {
        private bool _isSelected;
        private Func<bool> _getSelected;
        private Action<bool> _setSelected;

        public SoftpaqUpdate(SolutionSoftpaq solution, bool isSuperseded)
        {
            Solution = solution;
            IsSuperseded = isSuperseded;
            Id = solution.Info.Id.Trim().ToLower();
            DPBCompliant = solution.Info.DPBCompliant;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SolutionSoftpaq Solution { get; }

        public string Name => Solution.Info.Name;

        /// <summary>
        /// The SoftPaq's category as its CVA gives it ("Driver - Network").
        /// </summary>
        public string Category => Solution.Info.Category;

        public string Version => Solution.Info.Version;

        public string ReleaseType => Solution.Info.ReleaseType;

        public string DateReleased => Solution.Info.DateReleased;

        public bool IsUwp => Solution.Info.ContentTypes.HasFlag(ViewModels.Solution.ContentType.Uwp);

        /// <summary>
        /// A SoftPaq that a newer one replaces (listed, but not selected by the command line).
        /// </summary>
        public bool IsSuperseded { get; }

        public string Products => string.Join(", ", SupportedProducts);

        /// <summary>
        /// Whether the SoftPaq is selected for download: the selection of the recommendations
        /// that show it, once the row is bound to them.
        /// </summary>
        public bool IsSelected
        {
            get => _getSelected?.Invoke() ?? _isSelected;
            set
            {
                if (IsSelected != value)
                {
                    _isSelected = value;
                    _setSelected?.Invoke(value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Makes the row's selection that of the items the list shows for the SoftPaq.
        /// </summary>
        internal void Bind(Func<bool> getSelected, Action<bool> setSelected)
        {
            _getSelected = getSelected;
            _setSelected = setSelected;
        }

        /// <summary>
        /// Adds the solutions of one product's reference to the rows: a SoftPaq already listed
        /// for another product gets this product, platform and OS too.
        /// </summary>
        public static void AddSolutions(IList<SoftpaqUpdate> rows, IEnumerable<SolutionSoftpaq> solutions, bool superseded, string productName, string systemId, OSInfo os)
        {
            foreach (var sol in solutions.Where(s => !string.IsNullOrWhiteSpace(s?.Info?.Id)))
            {
                string id = sol.Info.Id.Trim().ToLower();
                var row = rows.FirstOrDefault(r => r.Id == id);
                if (row == null)
                {
                    row = new SoftpaqUpdate(sol, superseded);
                    rows.Add(row);
                }
                AddOnce(row.SupportedProducts, productName);
                AddOnce(row.SupportedSystemIds, systemId);
                if (os != null && !row.SupportedOSList.Contains(os))
                {
                    row.SupportedOSList.Add(os);
                }
            }
        }

        /// <summary>
        /// Selects the rows of the kinds the command line's /Selection names (critical,
        /// recommended, routine, unattended or all), and clears the others. A superseded SoftPaq
        /// is never selected this way.
        /// </summary>
        public static void Select(IEnumerable<SoftpaqUpdate> rows, RecommendationsAnalysis.SelectComponentsOption[] selections)
        {
            foreach (var row in rows)
            {
                row.IsSelected = !row.IsSuperseded && selections != null && selections.Any(row.Matches);
            }
        }

        /// <summary>
        /// Whether the SoftPaq is of the kind a selection option names.
        /// </summary>
        public bool Matches(RecommendationsAnalysis.SelectComponentsOption option)
        {
            switch (option)
            {
                case RecommendationsAnalysis.SelectComponentsOption.All:
                    return true;
                case RecommendationsAnalysis.SelectComponentsOption.Critical:
                    return Solution.IsReleaseTypeCritical;
                case RecommendationsAnalysis.SelectComponentsOption.Recommended:
                    return string.Equals(ReleaseType, Strings.RECOMMENDED, StringComparison.OrdinalIgnoreCase);
                case RecommendationsAnalysis.SelectComponentsOption.Routine:
                    return string.Equals(ReleaseType, Strings.RELEASE_TYPE_ROUTINE, StringComparison.OrdinalIgnoreCase);
                case RecommendationsAnalysis.SelectComponentsOption.SSM:
                    return Solution.IsSSMCompliant;
                default:
                    return false;
            }
        }

        private static void AddOnce(List<string> list, string value)
        {
            if (!string.IsNullOrEmpty(value) && !list.Contains(value, StringComparer.OrdinalIgnoreCase))
            {
                list.Add(value);
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
