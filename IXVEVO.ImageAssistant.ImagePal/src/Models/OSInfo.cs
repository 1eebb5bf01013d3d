using CommunityToolkit.Mvvm.ComponentModel;
using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// An operating system a product is supported on, as listed and selected for the product.
    /// </summary>
    public class OSInfo : ObservableObject
    {
        private bool _isSelected;

        public OSInfo(string name, string releaseId, string buildId, string displayVersion, string supportedOSID, string osVersion,
                      string osArchitecture, string osDescription, ref ProductInfo parentProduct)
        {
            Name = name;
            ReleaseID = releaseId;
            OsBuildId = buildId;
            DisplayVersion = displayVersion;
            SupportedOSID = supportedOSID;
            OSVersion = osVersion;
            OSArchitecture = osArchitecture;
            OSDescription = osDescription;
            OSBranch = OSWindows.BranchFromDescription(osDescription);
            ParentProduct = parentProduct;
        }

        /// <summary>
        /// The name shown: description, release and architecture.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The platform list's id of the operating system.
        /// </summary>
        public string SupportedOSID { get; }

        public string ReleaseID { get; set; }

        public string DisplayVersion { get; set; }

        /// <summary>
        /// Major and minor version ("10.0").
        /// </summary>
        public string OSVersion { get; set; }

        public string OsBuildId { get; }

        public string OSArchitecture { get; set; }

        public string OSDescription { get; set; }

        /// <summary>
        /// The long-term servicing branch (LTSB, LTSC) the description names; empty for others.
        /// </summary>
        public string OSBranch { get; set; }

        public ProductInfo ParentProduct { get; internal set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// The same operating system for another product.
        /// </summary>
        internal OSInfo Clone(ProductInfo parentProduct)
        {
            var clone = (OSInfo)MemberwiseClone();
            clone.ParentProduct = parentProduct;
            return clone;
        }
    }
}
