using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// A product of the supported platform list, with the operating systems it is supported on
    /// and what of it the user selected. IsSelected is three-state: null when only some of its
    /// operating systems are selected.
    /// </summary>
    public class ProductInfo : ObservableObject
    {
        private bool? _isSelected = false;

        public string ProductID { get; set; }

        public string Name { get; set; }

        public string SystemFamily { get; set; }

        public List<string> SystemIdList { get; set; } = new List<string>();

        public bool DPBCompliant { get; set; }

        public List<OSInfo> OSList { get; set; } = new List<OSInfo>();

        public List<OSInfo> SelectedOSList => OSList.Where(o => o.IsSelected).ToList();

        /// <summary>
        /// Tells, while an operating system filter is set, whether an operating system passes it;
        /// null when no filter is set.
        /// </summary>
        public Func<OSInfo, bool?> FilterFunc { get; set; }

        /// <summary>
        /// Setting it selects (or clears) the operating systems the filter lets through as well.
        /// </summary>
        public bool? IsSelected
        {
            get => _isSelected;
            set
            {
                SetIsSelectedWithoutToggle(value);
                if (value.HasValue)
                {
                    foreach (var os in OSList.Where(PassesFilter))
                    {
                        os.IsSelected = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The selection as seen through the operating system filter: whether every operating
        /// system the filter lets through is selected; without a filter, IsSelected.
        /// </summary>
        public bool? FlattenedIsSelected
        {
            get
            {
                var filtered = OSList.Where(os => FilterFunc?.Invoke(os) == true).ToList();
                return filtered.Count == 0 ? IsSelected : filtered.All(os => os.IsSelected);
            }
        }

        /// <summary>
        /// Sets the product's own check box only.
        /// </summary>
        public void SetIsSelectedWithoutToggle(bool? isSelected)
        {
            SetProperty(ref _isSelected, isSelected, nameof(IsSelected));
        }

        public void RemoveOS(OSInfo os)
        {
            OSList.Remove(os);
        }

        /// <summary>
        /// A copy with copies of its system ids and operating systems.
        /// </summary>
        public ProductInfo Clone()
        {
            var clone = new ProductInfo
            {
                ProductID = ProductID,
                Name = Name,
                SystemFamily = SystemFamily,
                SystemIdList = new List<string>(SystemIdList),
                DPBCompliant = DPBCompliant,
                FilterFunc = FilterFunc,
            };
            clone._isSelected = _isSelected;
            clone.OSList = OSList.Select(os => os.Clone(clone)).ToList();
            return clone;
        }

        private bool PassesFilter(OSInfo os)
        {
            return FilterFunc?.Invoke(os) ?? true;
        }
    }
}
