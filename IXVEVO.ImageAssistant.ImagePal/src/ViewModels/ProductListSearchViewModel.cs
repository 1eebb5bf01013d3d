/*
 * Builds a searchable product list from the supported-platform data and serves a view of it
 * filtered by search text and by the selected operating system. When a
 * SupportedPlatformListReadyMessage arrives, a background task turns each platform's product names
 * into ProductInfo entries and merges entries that share a product ID and name. The same task
 * collects a sorted, duplicate-free list of every OS, publishes the products and announces
 * completion with a ProductListSearchViewModelInitializedMessage. Until that build finishes,
 * isInitialized is false and the product list reads as empty. SearchResultsList is recomputed on
 * each read from the search string, the OS filter and the DPB flag. The filter can be changed
 * directly or by an OSFilterSelectionMessage addressed to this instance.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class ProductListSearchViewModel : WfBaseViewModel
    {
        /// <summary>
        /// False until the background build finishes. While false, SupportedProductList and
        /// SupportedProductListHasItems report no products, and OS filter messages are ignored.
        /// </summary>
        protected bool isInitialized;
        protected ProductInfoCollection supportedProductList = new ProductInfoCollection();
        protected ObservableCollection<OSInfo> osFilterList;
        protected OSInfo selectedOSFilter;
        /// <summary>
        /// -1 means no OS filter is set; the setter treats any negative value as a reset.
        /// </summary>
        protected int selectedOSFilterIndex = -1;
        private string selectedOSFilterName;
        protected string productSearchString;
        private RelayCommand<ProductInfo> onSupportListItemSelectedCommand;
        private RelayCommand<ProductInfo> onSearchListItemSelectedCommand;
        private RelayCommand<OSInfo> onSearchListOSItemSelectedCommand;
        private RelayCommand onClearOSFilterCommand;
        private int _selectedProductIndex = -1;
        /// <summary>
        /// Guards the swap of supportedProductList against SearchResultsList reading it at the same
        /// time.
        /// </summary>
        private object supportedProductsListLock = new object();
        /// <summary>
        /// True only while the SelectedOSFilterIndex change notification is being raised.
        /// </summary>
        private bool _selectedOsFilterChanging;
        /// <summary>
        /// When false, products not marked DPBCompliant are left out of search results. Only an
        /// OSFilterSelectionMessage changes it.
        /// </summary>
        private bool ShowNonDPBCompliantPlatforms = true;
        /// <summary>
        /// Set while a build task runs, so repeated ready messages do not start a second build.
        /// </summary>
        private bool isHandlingSupportedPlatformListReady = false;

        public RelayCommand<string> SearchTextCommand { get; }

        /// <summary>
        /// Clears the product selection first; setting the text then refreshes the results.
        /// </summary>
        protected virtual void OnSearchTextCommand(string s)
        {
            SelectedProductIndex = -1;
            ProductSearchString = s;
        }

        public ProductListSearchViewModel()
        {
            // Logs the hash code so that separate instances can be told apart in the log.
            Logger.Default.WriteLine("ProductListSearchViewModel {0}", GetHashCode());
            Messenger.Register<SupportedPlatformListReadyMessage>(this,
                OnSupportedPlatformListReady);
            Messenger.Register<OSFilterSelectionMessage>(this, OnOSFilterSelectionChanged);

            SearchTextCommand = new RelayCommand<string>(OnSearchTextCommand);
        }

        public virtual ProductInfoCollection SupportedProductList
        {
            // Before initialization, each read gets a new empty collection instead of the field.
            get => isInitialized ? supportedProductList : new ProductInfoCollection();
            set
            {
                // The swap takes the same lock that SearchResultsList holds, so a results read
                // never sees the list change midway.
                lock (supportedProductsListLock)
                {
                    supportedProductList = value;
                    OnPropertyChanged(nameof(SupportedProductList));
                    OnPropertyChanged(nameof(SearchResultsList));
                }
            }
        }

        /// <summary>
        /// Resets the OS filter, which through SelectedOSFilterIndex also sets the search string to
        /// empty. Until some setter replaces the initial null string, SetSearchString does nothing.
        /// </summary>
        public void Initialize()
        {
            ExecuteOnClearOSFilterCommand();
        }

        private void OnSupportedPlatformListReady(object recipient, SupportedPlatformListReadyMessage message)
        {
            //message was possibly sent multiple times - ignore while in progress
            if (!isHandlingSupportedPlatformListReady && SupportedPlatforms.Items != null)
            {
                isHandlingSupportedPlatformListReady = true;

                // The build runs off the caller's thread, and both SupportedOSList and
                // SupportedProductList are replaced from this task.
                Task.Run(() =>
                {
                    var productInfoList =
                        new ProductInfoCollection(OnSupportListItemSelectedCommand);
                    foreach (var p in SupportedPlatforms.Items)
                    {
                        // A failure in one platform is logged and skips the rest of that
                        // platform's products. Other platforms are still processed.
                        try
                        {
                            var platform = p;
                            foreach (var pnInfo in p.ProductNames)
                            {
                                var prodInfo = new ProductInfo
                                {
                                    Name = pnInfo.Name,
                                    SystemFamily = platform.SystemFamily,
                                    SystemIdList = {platform.SystemID},
                                    ProductID = pnInfo.ID,
                                    DPBCompliant = pnInfo.DPBCompliant,
                                    OSList = new List<OSInfo>(),
                                };

                                var icompare = new OSInfoComparer();

                                foreach (var os in platform.OSes)
                                {
                                    // Uses OSReleaseIdDisplay for the friendly name and falls back
                                    // to OSReleaseId when it is null or empty.
                                    var friendlyName =
                                        string.IsNullOrEmpty(os.OSReleaseIdDisplay)
                                            ? Utilities.CreateOSFriendlyName(os.OSReleaseId,
                                                os.OSDescription, os.OSArchitecture, os.ID, os.OSBuild)
                                            : Utilities.CreateOSFriendlyName(os.OSReleaseIdDisplay,
                                                os.OSDescription, os.OSArchitecture, os.ID, os.OSBuild);
                                    // OSes without an ID are left out of both the product's list
                                    // and the shared OS list.
                                    if (!os.ID.IsNullOrEmpty())
                                    {
                                        var info = new OSInfo(friendlyName, os.OSReleaseId,
                                            os.OSBuild,
                                            os.OSReleaseIdDisplay, os.ID, os.OSVersion,
                                            os.OSArchitecture, os.OSDescription, ref prodInfo);

                                        // OSInfoComparer decides what counts as a duplicate, so
                                        // the same OS listed twice for one platform is kept once.
                                        if (!prodInfo.OSList.Contains(info, icompare))
                                        {
                                            prodInfo.OSList.Add(info);
                                        }


                                        //Get uniform list of Operating Systems
                                        if (!SupportedOSList.Contains(info, icompare))
                                        {
                                            // A new OS is added to a copy, sorted with the same
                                            // comparer and swapped in as a new collection. This
                                            // keeps the shared list sorted and unique, and the
                                            // setter raises the change notifications.
                                            var osList = this.SupportedOSList.ToList();
                                            osList.Add(info);
                                            osList.Sort(icompare);
                                            this.SupportedOSList =
                                                new ObservableCollection<OSInfo>(osList);
                                        }
                                    }
                                }

                                //add the SoftPaq item, add OS or platform
                                var prodInfoFromList = new ProductInfo();
                                // Products are keyed by product ID plus name. A repeat from
                                // another platform only adds that platform's SystemID to the first
                                // entry; the repeat's own OS list is not merged in.
                                if (!productInfoList.FindItemWithProductIdAndName(
                                        prodInfo.ProductID, prodInfo.Name,
                                        out prodInfoFromList))
                                {
                                    // Only first entries get the filter function, which checks
                                    // OSes against the selected OS filter.
                                    prodInfo.FilterFunc = SupportedOSFilterFunction;
                                    productInfoList.Add(prodInfo);
                                }
                                else
                                {
                                    prodInfoFromList.SystemIdList.Add(platform.SystemID);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Default.WriteLine("Exception Initializing Supported Product List : {0}", ex.Message);
                        }
                    }

                    // Sorting by name before publishing keeps search results in alphabetical
                    // order.
                    var prodInfos = productInfoList.OrderBy(product => product.Name);

                    SupportedProductList = new ProductInfoCollection(prodInfos, OnSupportListItemSelectedCommand, OnSearchListItemOSSelectedCommand);
                    isHandlingSupportedPlatformListReady = false;
                    // Set only after the list is published, so SupportedProductList stays empty to
                    // readers until the build completes; the lists are announced again now that
                    // they read the new one.
                    isInitialized = true;
                    OnPropertyChanged(nameof(SupportedProductList));
                    OnPropertyChanged(nameof(SearchResultsList));
                    OnPropertyChanged(nameof(SupportedProductListHasItems));


                    //If message was published before ProductListSearchViewModel is initialized, the message gets removed.


                    Messenger.Send(new ProductListSearchViewModelInitializedMessage("InitSupportedProductListDone"));
                });
            }
        }

        /// <summary>
        /// A negative index makes the index setter also reset the product selection and the search
        /// string. SelectedOSFilter raises no notification itself, so callers that need the view
        /// updated pass true.
        /// </summary>
        public virtual void ExecuteOnClearOSFilterCommand(bool raiseSelectedOsFilterPropertyChanged = false)
        {
            SelectedOSFilterIndex = -1;
            SelectedOSFilterName = string.Empty;
            SelectedOSFilter = null;
            if (raiseSelectedOsFilterPropertyChanged)
            {
                OnPropertyChanged(nameof(SelectedOSFilter));
            }
        }

        /// <summary>
        /// Sets the filter before the index so that the name can be read from it. A non-negative
        /// index leaves the search text as it is, and a null OS clears the filter and returns
        /// false.
        /// </summary>
        public bool TryToSelectOS(int index, OSInfo os)
        {
            if (os != null)
            {
                this.SelectedOSFilter = os;
                this.SelectedOSFilterIndex = index;
                this.SelectedOSFilterName = SelectedOSFilter.Name;
                OnPropertyChanged(nameof(SearchResultsList));
                return true;
            }
            else
            {
                ExecuteOnClearOSFilterCommand();
                return false;
            }
        }

        /// <summary>
        /// Only replaces an existing string; while ProductSearchString is still null, the call does
        /// nothing.
        /// </summary>
        public void SetSearchString(string searchTerm)
        {
            if (this.ProductSearchString != null)
            {
                this.ProductSearchString = searchTerm;
            }
        }

        /// <summary>
        /// Every search word must equal a whole word of the product name, ignoring case, or at
        /// least one search word must exactly equal an entry in SystemIdList. For example, "book
        /// 840" matches the name "Book 840 G2", but "boo 840" does not. A search of only spaces
        /// yields no words, so All returns true and every product matches.
        /// </summary>
        protected bool NameContainsSearchString(ProductInfo item)
        {
            var splitter = new[] {' '};
            //remove leading and trailing spaces
            var splitSearchTerm = ProductSearchString.ToLower().Split(splitter, StringSplitOptions.RemoveEmptyEntries);

            //we get all the words that to search
            var prodNameWords = item.Name.ToLower().Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            var containsProdName = splitSearchTerm.All(w => prodNameWords.Contains(w));
            var containsSystemIdName = splitSearchTerm.Any(w => item.SystemIdList.Contains(w));

            return containsProdName || containsSystemIdName;
        }

        /// <summary>
        /// With no filter selected, every product passes. With a filter set, a null item or a null
        /// OS list fails.
        /// </summary>
        protected bool OSListContainsSelectedOSFilter(ProductInfo item)
        {
            var containsOSFilter = SelectedOSFilter == null;
            if (item != null && item.OSList != null && SelectedOSFilter != null)
            {
                var icompare = new OSInfoComparer();
                containsOSFilter = item.OSList.Contains(SelectedOSFilter, icompare);
            }

            return containsOSFilter;
        }

        protected bool NameContainsSearchStringAndOSFilter(ProductInfo item)
        {
            return NameContainsSearchString(item) && OSListContainsSelectedOSFilter(item);
        }

        public delegate void SearchResultsChangedEventHandler();

        /// <summary>
        /// The event is static, so every subscriber hears search-string changes from all instances.
        /// </summary>
        public static event SearchResultsChangedEventHandler SearchResultsChanged;


        /// <summary>
        /// Reads the field directly, so it stays false until the build completes.
        /// </summary>
        public bool SupportedProductListHasItems =>
            (isInitialized && supportedProductList != null) && supportedProductList.Any();


        public int SelectedOSFilterIndex
        {
            get => selectedOSFilterIndex;
            set
            {
                selectedOSFilterIndex = value;
                // The flag stops OnOSFilterSelectionChanged from refreshing the results while this
                // notification is being raised.
                _selectedOsFilterChanging = true;
                OnPropertyChanged(nameof(SelectedOSFilterIndex));
                _selectedOsFilterChanging = false;
                // A reset also clears the product selection and the search string, which refreshes
                // the results and raises SearchResultsChanged.
                if (selectedOSFilterIndex < 0)
                {
                    SelectedProductIndex = -1;
                    ProductSearchString = string.Empty;
                }
            }
        }

        public ObservableCollection<OSInfo> SupportedOSList
        {
            // Created on first read, so callers never see null.
            get => osFilterList ?? (osFilterList = new ObservableCollection<OSInfo>());
            set
            {
                osFilterList = value;
                OnPropertyChanged(nameof(SupportedOSList));
                OnPropertyChanged("SortedSupportedOSList");
            }
        }

        
        /// <summary>
        /// Raises no change notification; callers raise it or SearchResultsList themselves.
        /// </summary>
        public OSInfo SelectedOSFilter
        {
            get => selectedOSFilter;
            set => selectedOSFilter = value;
        }

        public string SelectedOSFilterName
        {
            get => selectedOSFilterName;
            set
            {
                selectedOSFilterName = value;
                OnPropertyChanged(nameof(SelectedOSFilterName));
            }
        }



        public string ProductSearchString
        {
            get => productSearchString;
            set
            {
                // Every set, even to the same value, refreshes the results and raises the static
                // SearchResultsChanged event.
                productSearchString = value;
                OnPropertyChanged(nameof(ProductSearchString));
                OnPropertyChanged(nameof(SearchResultsList));
                SearchResultsChanged?.Invoke();
            }
        }

        /// <summary>
        /// Empty hooks for derived view models; the search list commands route here.
        /// </summary>
        protected virtual void ExecuteOnSearchListItemSelectedCommand(ProductInfo data)
        {
        }

        protected virtual void ExecuteOnSearchListItemSelectedCommand(OSInfo data)
        {
        }

        /// <summary>
        /// Each OS of the product takes on the product's selection state, with a null IsSelected
        /// counting as unselected.
        /// </summary>
        private void ExecuteOnSupportListItemSelectedCommand(ProductInfo data)
        {
            foreach (var osInfo in data.OSList)
            {
                osInfo.IsSelected = data != null && data.IsSelected.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Returns null when no OS filter is set. Otherwise it looks up the OS by
        /// SelectedOSFilterIndex in SupportedOSList, not from SelectedOSFilter, so the index must
        /// lie within that list. It then reports whether the argument has the same SupportedOSID.
        /// </summary>
        private bool? SupportedOSFilterFunction(OSInfo arg)
        {
            if (SelectedOSFilterIndex == -1)
            {
                return null;
            }

            var os = SupportedOSList.ElementAt(SelectedOSFilterIndex);
            return (arg.SupportedOSID == os.SupportedOSID);
        }

        public int SelectedProductIndex
        {
            get => _selectedProductIndex;
            set => SetProperty(ref _selectedProductIndex, value);
        }

        public ProductInfoCollection SearchResultsList
        {
            get
            {
                // The results are built anew on every read, under the list lock.
                lock (supportedProductsListLock)
                {
                    ProductInfoCollection result;
                    if (string.IsNullOrEmpty(ProductSearchString))
                    {
                        // With no search text and no OS filter the results are empty, so nothing
                        // is listed until text is typed or an OS is picked.
                        if (SelectedOSFilterIndex == -1 || SupportedProductList == null)
                        {
                            return new ProductInfoCollection(OnSearchListItemSelectedCommand);
                        }

                        // Without search text, products are filtered only by the DPB flag and the
                        // OS filter.
                        result = new ProductInfoCollection(SupportedProductList.Where(i =>
                                (ShowNonDPBCompliantPlatforms || i.DPBCompliant) && OSListContainsSelectedOSFilter(i)),
                            OnSearchListItemSelectedCommand,
                            OnSearchListItemOSSelectedCommand);
                        return result;
                    }

                    try
                    {
                    

                        // With search text, a product must also match by name words or by system
                        // ID.
                        result = new ProductInfoCollection(SupportedProductList.Where(i =>
                                (ShowNonDPBCompliantPlatforms || i.DPBCompliant) && NameContainsSearchStringAndOSFilter(i)),
                            OnSearchListItemSelectedCommand, OnSearchListItemOSSelectedCommand);
                    }
                    catch (OutOfMemoryException e)
                    {
                        // Out of memory falls back to the whole unfiltered list; any other
                        // exception gives an empty list.
                        result = SupportedProductList;
                        Logger.Default.WriteLine("Search Results List out of memory: using supported list : {0}", e.Message);
                    }
                    catch (Exception e)
                    {
                        result = new ProductInfoCollection(OnSearchListItemSelectedCommand);
                        Logger.Default.WriteLine("Search Results List exception : {0}", e.Message);
                    }

            
                    return result;
                }
            }
        }

        /// <summary>
        /// Each command is created on first use and reused afterwards.
        /// </summary>
        public RelayCommand<ProductInfo> OnSearchListItemSelectedCommand => onSearchListItemSelectedCommand ??
            (onSearchListItemSelectedCommand = new RelayCommand<ProductInfo>(
                data => ExecuteOnSearchListItemSelectedCommand(data)));


        public RelayCommand<OSInfo> OnSearchListItemOSSelectedCommand => onSearchListOSItemSelectedCommand ??
          (onSearchListOSItemSelectedCommand = new RelayCommand<OSInfo>(
              data => ExecuteOnSearchListItemSelectedCommand(data)));

        public RelayCommand<ProductInfo> OnSupportListItemSelectedCommand => onSupportListItemSelectedCommand ??
                (onSupportListItemSelectedCommand = new RelayCommand<ProductInfo>(
                    data => ExecuteOnSupportListItemSelectedCommand(data)));

        public RelayCommand OnClearOSFilterCommand => onClearOSFilterCommand ??
                                                       (onClearOSFilterCommand =
                                                           new RelayCommand(() => ExecuteOnClearOSFilterCommand()));

        protected void OnOSFilterSelectionChanged(object recipient, OSFilterSelectionMessage message)
        {
            // Handles only messages addressed to this instance, and only after the build has
            // finished.
            if (message.Target == this)
            {
                if (isInitialized)
                {
                    // The fields are written directly, so the index setter's reset of search text
                    // and product selection does not run, even for an index of -1.
                    selectedOSFilterIndex = message.SelectedIndex;
                    selectedOSFilter = message.SelectedOS;
                    SelectedOSFilterName = SelectedOSFilter == null || string.IsNullOrEmpty(SelectedOSFilter.Name) ? string.Empty : SelectedOSFilter.Name;
                    ShowNonDPBCompliantPlatforms = message.ShowNonDPBCompliantPlatforms;
                    // Skips the refresh when the message arrives during the SelectedOSFilterIndex
                    // notification, such as from a handler reacting to it.
                    if (!_selectedOsFilterChanging)
                    {
                        OnPropertyChanged(nameof(SearchResultsList));
                    }
                }
            }
        }
    }
}
