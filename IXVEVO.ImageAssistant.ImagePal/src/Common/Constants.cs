/*
 * Holds shared string keys, file and folder names, and a column sentinel. Most keys are built with
 * nameof, so each value equals its constant's name. One key is written out by hand and differs
 * from its name.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    internal class Constants
    {
        internal const string EditableProductListHasChanged = nameof(EditableProductListHasChanged);
        internal const string UserSavedProductListHasChanged = nameof(UserSavedProductListHasChanged);
        internal const string ProductInfoSelectionChanged = nameof(ProductInfoSelectionChanged);
        internal const string InitSupportedProductListDone = nameof(InitSupportedProductListDone);
        internal const string SupportedPlatformListReady = nameof(SupportedPlatformListReady);
        internal const string ClearCreateDriverPackAdvisories = nameof(ClearCreateDriverPackAdvisories);
        internal const string EditMyProductsListButtonPressed = nameof(EditMyProductsListButtonPressed);

        internal const string SoftPaqDownloadProductSelectionChanged = nameof(SoftPaqDownloadProductSelectionChanged);

        internal const string RefreshEditMyProductListOSList = nameof(RefreshEditMyProductListOSList);

        internal const string OSFilterSelectionChanged = nameof(OSFilterSelectionChanged);
        
        internal const string CloseMyProductsListWindow = nameof(CloseMyProductsListWindow);

        internal const string SdmRbUpdateFilterChanged = nameof(SdmRbUpdateFilterChanged);
        internal const string DriverPackRbDPUpdateFilterChanged = nameof(DriverPackRbDPUpdateFilterChanged);
        /// <summary>
        /// Unlike its neighbours, this value is a literal that does not match the constant's name,
        /// so comparisons must use the constant rather than its name.
        /// </summary>
        internal const string SdmClearSelectComponentMultiSelect = "SdmClearSelectionComponentMultiSelect";
        internal const string GetDriverClearSelectComponentMultiSelect = nameof(GetDriverClearSelectComponentMultiSelect);

        /// <summary>
        /// A bare file name with no directory part.
        /// </summary>
        internal const string SavedMyProductsListPath = "MyProductList.xml";

        /// <summary>
        /// Subfolder names kept apart for custom driver packs, vendor driver packs and plain
        /// drivers.
        /// </summary>
        internal const string CUSTOM_DRIVER_PACK_SUBFOLDER = "CustomDriverPack";
        internal const string HP_DRIVER_PACK_SUBFOLDER = "HPDriverPack";
        internal const string DRIVERS_SUBFOLDER = "Drivers";

        public const string COL_UPDATEINFO = "UpdateInfo";
        public const string COL_UPDATEINFO_ID = "Id";
        /// <summary>
        /// -1 marks a data grid column that has not been added, following the usual index-not-found
        /// convention.
        /// </summary>
        public const int IndexOfUnaddedDataGridColumn = -1;
    }
}
