using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// The Recommendations tab of a workflow: the recommendations grouped by category, each with
    /// a check box, the select-all box, the component filter and the button that gets the
    /// solutions of the checked ones. It registers itself and its display hooks with the
    /// recommendations view model it is bound to.
    /// </summary>
    public partial class TabRecommendation : UserControl
    {
        public TabRecommendation()
        {
            InitializeComponent();
            dataGrid.Columns[1].Header = Strings.COMPONENT;
            dataGrid.Columns[2].Header = Strings.LIST_HDR_TARGET_CONFIG2;
            dataGrid.Columns[3].Header = Strings.LIST_HDR_REFERENCE_CONFIG2;
            dataGrid.Columns[4].Header = Strings.SOLUTION;
            dataGrid.Columns[5].Header = Strings.LIST_HDR_COMMENTS;
            DataContextChanged += OnDataContextChanged;
            dataGrid.CellEditEnding += (s, e) => Dispatcher.BeginInvoke(new System.Action(UpdateGroupCheckBoxes));
        }

        private RecommendationsBaseViewModel ViewModel => DataContext as RecommendationsBaseViewModel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = ViewModel;
            if (vm == null) return;

            vm.TabRecommendation = this;
            vm.SetDisplayDataFunc = SetDisplayData;
            vm.ClearSelectComponentMultiSelectionFunc = cbSelectComponents.Clear;
            vm.UpdateSelectedComponentsFunc = () => SelectComponentsSelectionChanged(cbSelectComponents, null);
            vm.SelectRecommendationFunc = SelectRecommendation;
            vm.SelectRecommendationIndexFunc = index => dataGrid.SelectedIndex = index;
            vm.ExportToCSVMethod = () => new DataGridReport().ExportToCsv(dataGrid, vm.GetType().Name.Replace("ViewModel", string.Empty) + ".csv");
            vm.SelectFirstItemInCategoryFunc = (category, alternateList) =>
                SelectRecommendation(Shown().FirstOrDefault(r => r.CategoryInt == category)
                                     ?? Shown().FirstOrDefault(r => alternateList != null && alternateList.Contains(r.CategoryInt)));
        }

        /// <summary>
        /// The recommendations the grid shows.
        /// </summary>
        private IEnumerable<Recommendation> Shown()
        {
            var recommendations = ViewModel?.Recommendations;
            if (recommendations?.Items == null) return Enumerable.Empty<Recommendation>();
            return recommendations.Items.Where(r => recommendations.IncludeInRecommendations(r)).ToList();
        }

        private void SelectRecommendation(Recommendation recommendation)
        {
            if (recommendation == null) return;
            dataGrid.SelectedItem = recommendation;
            dataGrid.ScrollIntoView(recommendation);
        }

        private void SetDisplayData(bool showData)
        {
            var recommendations = ViewModel?.Recommendations;
            ICollectionView view = showData ? recommendations?.ItemsView : null;
            if (view != null)
            {
                view.Filter ??= recommendations.IncludeInRecommendations;
                if (view.GroupDescriptions != null && view.GroupDescriptions.Count == 0)
                {
                    view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(Recommendation.Category)));
                }
            }

            dataGrid.ItemsSource = view;
            ViewModel.SelectAllEnabled = view != null && Shown().Any();
            UpdateGroupCheckBoxes();
        }

        /// <summary>
        /// Checks or clears every shown recommendation of one category (category as shown).
        /// </summary>
        public void CheckAllCategoryItems(string category, bool check, bool updateGroupCheckBoxes)
        {
            foreach (var recommendation in Shown().Where(r => r.Category == category))
            {
                recommendation.IsSelected = check;
            }

            if (updateGroupCheckBoxes)
            {
                UpdateGroupCheckBoxes();
            }
        }

        /// <summary>
        /// Sets the select-all box from the shown recommendations (checked, cleared, or in
        /// between) and allows getting solutions while at least one is checked.
        /// </summary>
        public void UpdateGroupCheckBoxes()
        {
            var vm = ViewModel;
            if (vm == null) return;

            var shown = Shown().ToList();
            int selected = shown.Count(r => r.IsSelected);
            vm.SelectAllState = selected == 0 ? false : selected == shown.Count ? true : (bool?)null;
            vm.CanGetSolutions = selected > 0;
        }

        /// <summary>
        /// Checks the shown recommendations that match the components chosen in the list: all,
        /// none, or those of a chosen release type (critical, recommended, routine) that also have
        /// every chosen property (driver pack compliant, unattended install, UWP, supersedes).
        /// </summary>
        public void SelectComponentsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var chosen = ((sender as ComboBoxMultiSelectControl) ?? cbSelectComponents).SelectedItems.Select(i => i.Text).ToList();
            if (chosen.Count == 0) return;

            var releaseTypes = chosen.Where(t => t == Strings.CRITICAL || t == Strings.RECOMMENDED || t == Strings.RELEASE_TYPE_ROUTINE).ToList();
            foreach (var r in Shown())
            {
                if (chosen.Contains(Strings.SELECT_COMPONENTS_ALL))
                {
                    r.IsSelected = true;
                    continue;
                }

                var releaseType = Solutions.GetSolution(r)?.Info?.ReleaseType;
                r.IsSelected = !chosen.Contains(Strings.SELECT_COMPONENTS_NONE)
                    && (releaseTypes.Count == 0 || releaseTypes.Contains(releaseType))
                    && (!chosen.Contains(Strings.LIST_HDR_DPB_COMPLIANT) || r.SoftpaqDPBCompliantVisibility == Visibility.Visible)
                    && (!chosen.Contains(Strings.SELECT_COMPONENTS_UNATTENDED) || r.SoftpaqSSMCompliantVisibility == Visibility.Visible)
                    && (!chosen.Contains(Strings.SELECT_COMPONENTS_UWP) || r.IsUwp)
                    && (!chosen.Contains(Strings.SOFTPAQ_SUPERSEDE) || (r.Supersedes != null && r.Supersedes.Length > 0));
            }

            UpdateGroupCheckBoxes();
        }
    }
}
