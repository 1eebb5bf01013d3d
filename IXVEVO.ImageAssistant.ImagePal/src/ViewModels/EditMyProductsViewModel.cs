using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class EditMyProductsViewModel : ProductListSearchViewModel
    {
        private ProductInfoCollection editableMyProductsList;
        private bool editableProductListHasItems = false;
        private RelayCommand<ProductInfo> onMyProductListItemSelectedCommand;

        #region Bindings

        public static object EditableProductListLock = new object();

        /// <summary>
        /// Gets or sets the editable MyProducts list.  This will represent the custom product list created by the user.
        /// </summary>
        /// <value>
        /// The editable MyProducts list.
        /// </value>
        public ProductInfoCollection EditableMyProductsList
        {
            get { return editableMyProductsList; }
            set
            {
                if (editableMyProductsList != null) editableMyProductsList.CollectionChanged -= EditableMyProductsList_CollectionChanged;

                // The swap happens under EditableProductListLock, the same lock the constructor
                // registers with BindingOperations.EnableCollectionSynchronization and the sync
                // method holds while taking a snapshot.
                lock (EditableProductListLock)
                {
                    editableMyProductsList = value;
                    if (editableMyProductsList != null) editableMyProductsList.CollectionChanged += EditableMyProductsList_CollectionChanged;
                }

                // Recomputed here because replacing the list raises no CollectionChanged on the
                // new instance; a null list counts as empty.
                EditableMyProductListHasItems = editableMyProductsList != null && editableMyProductsList.Count > 0;

                OnPropertyChanged("EditableMyProductsList");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [editable my products list has items].
        /// </summary>
        /// <value>
        /// <c>true</c> if [editable my products list has items]; otherwise, <c>false</c>.
        /// </value>
        public bool EditableMyProductListHasItems
        {
            get { return editableProductListHasItems; }
            set
            {
                // A message goes out only on a real change, so adding a second item to a non-empty
                // list sends nothing. The payload is the text "true" or "false", not a bool.
                if (editableProductListHasItems != value)
                {
                    editableProductListHasItems = value;
                    if (editableProductListHasItems)
                    {
                        Messenger.Send(new EditableProductsListHasChangedMessage("true"), "EditableProductListHasChanged");
                    }
                    else
                    {
                        Messenger.Send(new EditableProductsListHasChangedMessage("false"), "EditableProductListHasChanged");
                    }
                    OnPropertyChanged("EditableMyProductListHasItems");
                }
            }
        }


        /// <summary>
        /// Sets the supported product list.  Should be called after the supported product list has been retrieved in
        /// its entirety.
        /// </summary>
        /// <value>
        /// The supported product list.
        /// </value>
        public override ProductInfoCollection SupportedProductList
        {
            get { return supportedProductList; }
            set
            {
                // Detached before the field is replaced so the old collection no longer calls this
                // view model.
                if (supportedProductList != null) supportedProductList.CollectionChanged -= SupportedProductList_CollectionChanged;
                supportedProductList = value;
                if (supportedProductList != null) supportedProductList.CollectionChanged += SupportedProductList_CollectionChanged;

                OnPropertyChanged("SupportedProductList");
                // SearchResultsList is raised as well because the search results are built from
                // this list.
                OnPropertyChanged("SearchResultsList");
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when [loaded].
        /// Call when the EditMyProductListView is marked as loaded.
        /// </summary>
        public void OnLoaded()
        {
            // The download comes first, then the saved list is read into
            // editableMyProductsListCopy, so a close without save can restore the state from when
            // the view opened.
            Locator.SupportedPlatforms.Service.Download();
            editableMyProductsListCopy.DeserializeItems(null, true);
            ExecuteOnClearOSFilterCommand();
            Locator.WfDownloadSoftpaqsViewModel.IsMyProductListEditMode = true;
        }

        /// <summary>
        /// Gets the on my product list item selected command.
        /// </summary>
        /// <value>
        /// The on my product list item selected command.
        /// </value>
        public RelayCommand<ProductInfo> OnMyProductListItemSelectedCommand
        {
            get { return onMyProductListItemSelectedCommand ?? (onMyProductListItemSelectedCommand = new RelayCommand<ProductInfo>(data => { ExecuteOnMyProductListItemSelectedCommand(data); })); }
        }

        /// <summary>
        /// Executes the on my product list item selected command.
        /// </summary>
        /// <param name="data">The data.</param>
        private void ExecuteOnMyProductListItemSelectedCommand(ProductInfo data)
        {
            // data is dereferenced here before the null-conditional below, so a null argument
            // throws; the "?? false" only covers a null IsSelected. Each OS checkbox follows the
            // product checkbox.
            foreach (var os in data.OSList)
            {
                os.IsSelected = data?.IsSelected ?? false;
            }
        }


        /// <summary>
        /// Executes the on search list item selected command.
        /// </summary>
        /// <param name="selectedProduct">The selected product.</param>
        protected override void ExecuteOnSearchListItemSelectedCommand(ProductInfo selectedProduct)
        {
            if (selectedProduct == null) return;

            // With no OS filter and only some of the product's OSes selected, the product checkbox
            // acts on the whole product: unchecking removes it and clears its remaining OSes, and
            // checking re-adds it.
            if ((SelectedOSFilter == null || selectedOSFilterIndex == -1) && selectedProduct.OSList.Count > selectedProduct.SelectedOSList.Count)
            {
                var selected = selectedProduct.IsSelected;

                if (selected == false)
                {
                    // The product is removed before its OSes are cleared, so the removal still
                    // sees the search-list item in its current state.
                    ExecuteOnRemoveProductFromMyProductListCommand(selectedProduct);
                    foreach (var os in selectedProduct.SelectedOSList)
                    {
                        os.IsSelected = false;
                    }
                }
                else
                {
                    selectedProduct.IsSelected = true;
                    ExecuteOnAddToMyProductListCommand();
                }
                return;
            }

            // With no filter and every OS already selected (or none), the product checkbox is
            // copied to every OS before the add or remove.
            if (SelectedOSFilter == null || selectedOSFilterIndex == -1)
            {
                foreach (var os in selectedProduct.OSList)
                {
                    os.IsSelected = selectedProduct.IsSelected == true;
                }

                if (selectedProduct.IsSelected == true)  //add to list
                {
                    ExecuteOnAddToMyProductListCommand();
                } 
                else  //remove from list
                {
                    ExecuteOnRemoveProductFromMyProductListCommand(selectedProduct);
                    selectedProduct.IsSelected = false;
                }
                return;
            }

            // With an OS filter active, FlattenedIsSelected decides the add. Otherwise a cleared
            // product is removed completely, and a partly selected one loses only its unchecked
            // OSes.
            if (selectedProduct.FlattenedIsSelected == true)
            {
                ExecuteOnAddToMyProductListCommand();
                return;
            } 
            if (selectedProduct.IsSelected == false)
            {
                ExecuteOnRemoveProductFromMyProductListCommand(selectedProduct);
                return;
            }
            foreach (var os in selectedProduct.OSList)
            {
                if (os.IsSelected) continue;
                ExecuteOnRemoveProductOSFromMyProductListCommand(os);
            }
        }

        /// <summary>
        /// Executes the on search list item selected command.
        /// </summary>
        /// <param name="data">The data.</param>
        protected override void ExecuteOnSearchListItemSelectedCommand(OSInfo data)
        {
            // An OS with no parent product is ignored. The parent's tri-state checkbox is updated
            // before the list so that the add and remove paths see a consistent state.
            if (data.ParentProduct == null) return;

            if (data.IsSelected == true)  //need to add it to mylist
            {
                // A product's only OS, or an OS that completes a partly checked product, makes the
                // product fully checked; any other case leaves it indeterminate (null).
                if (data.ParentProduct.IsSelected == false && data.ParentProduct.OSList.Count == 1)
                {
                    data.ParentProduct.IsSelected = true;
                }
                else if (!data.ParentProduct.IsSelected.HasValue && data.ParentProduct.SelectedOSList.Count == data.ParentProduct.OSList.Count)
                {
                    data.ParentProduct.IsSelected = true;
                }
                else
                {
                    data.ParentProduct.IsSelected = null;
                }
                ExecuteOnAddToMyProductListCommand();
            }
            else   //need to remove it from mylist
            {
                // Removing the only OS, or the last selected one, clears the product; removing one
                // of several leaves it indeterminate.
                if (data.ParentProduct.OSList.Count == 1 || data.ParentProduct.SelectedOSList.Count== 0)
                {
                    data.ParentProduct.IsSelected = false;
                }
                else if(data.ParentProduct.SelectedOSList.Count < data.ParentProduct.OSList.Count)
                {
                    data.ParentProduct.IsSelected = null;
                }
                ExecuteOnRemoveProductOSFromMyProductListCommand(data);
            }
        }

        /// <summary>
        /// Executes the on save my product list command.
        /// </summary>
        private RelayCommand onSaveMyProductListCommand;
        public RelayCommand OnSaveMyProductListCommand
        {
            get { return onSaveMyProductListCommand ?? (onSaveMyProductListCommand = new RelayCommand(() => { ExecuteOnSaveMyProductListCommand(); })); }
        }

        /// <summary>
        /// Called when the edit view closes.  Restores the saved copy of the product list if the user
        /// did not save, and leaves edit mode.
        /// </summary>
        public void OnClose()
        {
            if (!_isSaving && EditableMyProductsList is not null)
            {
                // Restore copy if user did not save the edited product list.
                EditableMyProductsList.DeserializeItems(editableMyProductsListCopy);

                // Every search-list selection is cleared, then rebuilt from the restored list by
                // the sync.
                foreach (var productInfo in SupportedProductList)
                {
                    productInfo.IsSelected = false;
                }
                SyncEditableMyProductListAndSupportedProductList();
            }
            ExecuteOnClearOSFilterCommand();
            Locator.WfDownloadSoftpaqsViewModel.IsMyProductListEditMode = false;
        }

        private bool _isSaving = false;
        /// <summary>
        /// Set to true for the length of the save so that a CloseMyProductsListWindow message
        /// handled in that span does not undo the save through OnClose.
        /// </summary>
        private void ExecuteOnSaveMyProductListCommand()
        {
            // Edit mode ends even when there is no list to save.
            Locator.WfDownloadSoftpaqsViewModel.IsMyProductListEditMode = false;
            if (editableMyProductsList != null)
            {
                _isSaving = true;
                editableMyProductsList.SerializeItems();
                Messenger.Send(new UserSavedProductListChangedMessage("UserSavedProductListHasChanged"));
                Messenger.Send(new CloseMyProductListWindowMessage("CloseMyProductsListWindow"));
                _isSaving = false;
            }
        }

        /// <summary>
        /// Executes the on add to my product list command.
        /// </summary>
        private void ExecuteOnAddToMyProductListCommand()
        {
            // Covers fully checked and indeterminate (null) products; only false is left out. The
            // query is lazy and reads SearchResultsList while the loop runs.
            var reselectedItems = SearchResultsList.Where(p => p != null && p.IsSelected != false);

            var itemsToRemove = new ProductInfoCollection();
            var comparer = new OSInfoComparer();
            if (EditableMyProductsList == null)
            {
                EditableMyProductsList = new ProductInfoCollection(OnMyProductListItemSelectedCommand);
            }

            foreach (var item in reselectedItems)
            {
                // Matched by Name, not ProductID. OSes already saved for the product are merged
                // with the ones newly selected, for example {A,B} plus {B,C} gives {A,B,C},
                // deduplicated by OSInfoComparer and sorted by name.
                var products = EditableMyProductsList.Where(p => p.Name == item.Name);
                var osList = new List<OSInfo>();

                foreach (var product in products)
                {
                    itemsToRemove.Add(product);
                    osList.AddRange(product.SelectedOSList);
                }
                // Combine original stuff with updated stuff:
                var newItem = item.Clone();
                osList.AddRange(newItem.SelectedOSList);
                newItem.OSList = new List<OSInfo>(osList.Distinct(comparer).OrderBy(o => o.Name));
                // make sure is selected and selected os are equal
                newItem.SetIsSelectedWithoutToggle(true);
                foreach (var os in newItem.OSList)
                {
                    os.IsSelected = true;
                }
                EditableMyProductsList.Add(newItem);
            }
            // Old entries are removed only after the loop, because EditableMyProductsList must not
            // change while the lazy products query is being enumerated.
            foreach (var productInfo in itemsToRemove)
            {
                EditableMyProductsList.Remove(productInfo);
            }

            OnPropertyChanged("EditableMyProductsList");
            OnPropertyChanged("SortedEditableMyProductsList");
        }

        private RelayCommand onRemoveAllFromMyProductList;
        public RelayCommand OnRemoveAllFromMyProductList
        {
            get { return onRemoveAllFromMyProductList ?? (onRemoveAllFromMyProductList = new RelayCommand(() => { ExecuteOnRemoveAllFromMyProductListCommand(); })); }
        }

        /// <summary>
        /// Executes the on remove all my product list command.
        /// </summary>
        private void ExecuteOnRemoveAllFromMyProductListCommand()
        {
            if (editableMyProductsList != null)
            {
                // ToArray takes a snapshot, so ClearSelectionFlags can run while the list is later
                // cleared.
                foreach (var product in editableMyProductsList.ToArray())
                {
                    SupportedProductList.ClearSelectionFlags(product);
                }

                editableMyProductsList.Clear();
            }

            OnPropertyChanged("EditableMyProductsList");
            OnPropertyChanged("SortedEditableMyProductsList");

        }

        private RelayCommand<ProductInfo> onRemoveProductFromMyProductList;
        public RelayCommand<ProductInfo> OnRemoveProductFromMyProductList
        {
            get { return onRemoveProductFromMyProductList ?? (onRemoveProductFromMyProductList = new RelayCommand<ProductInfo>(p => { ExecuteOnRemoveProductFromMyProductListCommand(p); })); }
        }

        /// <summary>
        /// Executes the on remove list item action.
        /// </summary>
        /// <param name="p">The selected item.</param>
        private void ExecuteOnRemoveProductFromMyProductListCommand(ProductInfo p)
        {
            // Reference match means the call came from the edit list, so the search-list flags are
            // cleared as well. A search-list item is matched by ProductID and its flags are left
            // to the caller.
            if (editableMyProductsList.Contains(p))
            {
                supportedProductList.ClearSelectionFlags(p);
                editableMyProductsList.Remove(p);
            }
            else if (supportedProductList.Contains(p)) // If not from EditableMyProductsList, possibly coming from search list.
            {
                var existingProduct = editableMyProductsList.FirstOrDefault(pi => pi.ProductID == p.ProductID);
                if (existingProduct != null) editableMyProductsList.Remove(existingProduct);
            }

            OnPropertyChanged("EditableMyProductsList");
            OnPropertyChanged("SortedEditableMyProductsList");

        }

        private RelayCommand<OSInfo> onRemoveProductOSFromMyProductList;
        public RelayCommand<OSInfo> OnRemoveProductOSFromMyProductList
        {
            get { return onRemoveProductOSFromMyProductList ?? (onRemoveProductOSFromMyProductList = new RelayCommand<OSInfo>(o => { ExecuteOnRemoveProductOSFromMyProductListCommand(o); })); }
        }

        private void ExecuteOnRemoveProductOSFromMyProductListCommand(OSInfo o)
        {
            if (o is null) return;
            var parent = o.ParentProduct;
            // Checked before the search list is changed, because it decides whether o's parent is
            // the stored entry itself or a copy matched by ID.
            var inEditList = editableMyProductsList.Contains(parent);
            var searchListProduct = supportedProductList.FirstOrDefault(p => p.ProductID == parent.ProductID);
            if (searchListProduct is not null)
            {
                // The search-list checkboxes are updated by SupportedOSID, since o may be a
                // different instance from the search-list OS.
                var os = searchListProduct.OSList.FirstOrDefault(os => os.SupportedOSID == o.SupportedOSID);

                if (os != null)
                {
                    os.IsSelected = false;
                }
                if (searchListProduct.SelectedOSList.Count == 0)
                {
                    searchListProduct.IsSelected = false;
                }
                else
                {
                    searchListProduct.IsSelected = null;
                }
            }
            if (!inEditList)
            {
                parent = editableMyProductsList.FirstOrDefault(p => p.ProductID == parent.ProductID);
                if (parent is null) return;
                var osToRemove = parent.OSList.FirstOrDefault(os => os.SupportedOSID == o.SupportedOSID);
                if (osToRemove is null) return;
                parent.RemoveOS(osToRemove);
            }
            else
            {
                parent.RemoveOS(o);
            }

            // The entry is removed and a clone is re-added rather than changed in place, so that
            // bound views see a collection change. An entry with no OSes left is dropped.
            editableMyProductsList.Remove(parent);
            if (parent.OSList.Count > 0) //if there are no OSs left, don't put it back.  If it wasn't in the edit list, MyProduct list should not be affected
            {
                editableMyProductsList.Add(parent.Clone());
            }

            OnPropertyChanged("EditableMyProductsList");
            OnPropertyChanged("SortedEditableMyProductsList");
        }
        #endregion

        #region Instance Methods

        /// <summary>
        /// Store copy of edit MyCollection when it's in edit mode. Will restore the copy
        /// after finish editing and closing without save.
        /// </summary>
        private ProductInfoCollection editableMyProductsListCopy = new ProductInfoCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="EditMyProductsViewModel"/> class.
        /// </summary>
        public EditMyProductsViewModel()
        {
            editableMyProductsList = new ProductInfoCollection();
            // Lets WPF bindings read this collection while other threads change it, as long as
            // they hold EditableProductListLock. Replacing the list through the setter does not
            // register the new instance.
            BindingOperations.EnableCollectionSynchronization(editableMyProductsList
                , EditableProductListLock);

        }       

        /// <summary>
        /// Registers the messages.
        /// </summary>
        public void RegisterMessages()
        {
            Messenger.Register<ProductListSearchViewModelInitializedMessage>(this, OnSupportedProductListInitialized);
        }

        /// <summary>
        /// Called when [support product list initialized].
        /// </summary>
        /// <typeparam name="TRecipient">The type of the recipient.</typeparam>
        /// <typeparam name="TMessage">The type of the message.</typeparam>
        /// <param name="recipient">The recipient.</param>
        /// <param name="message">The message.</param>
        private void OnSupportedProductListInitialized<TRecipient, TMessage>(TRecipient recipient, TMessage message)
            where TRecipient : class
            where TMessage : class
        {
            // Runs once the search view model reports the supported list is ready; the sync needs
            // SupportedProductList to be populated.
            InitializeEditableMyProductsList();
            SyncEditableMyProductListAndSupportedProductList();
        }

        /// <summary>
        /// Initializes the editable MyProducts list.
        /// </summary>
        private void InitializeEditableMyProductsList()
        {
            // The command is handed to the collection so the product checkboxes in the edit list
            // call OnMyProductListItemSelectedCommand.
            var myProducts = new ProductInfoCollection(OnMyProductListItemSelectedCommand); // Initialize with Command to bind to checkboxes.
            myProducts.DeserializeItems(null);

            foreach (var productInfo in myProducts)
            {
                foreach (var os in productInfo.OSList)
                {
                    // The support check result is computed and then discarded, so unsupported OSes
                    // are not filtered out here.
                    var info = SupportedPlatforms.PlatformInfoFromId(SupportedPlatforms.Items, productInfo.ProductID, true);
                    var supported = false;
                    if (info != null && info.Length > 0)
                        supported = info[0].IsSupported($"{os.OSVersion}.{os.OsBuildId}", os.OSArchitecture, os.ReleaseID, os.DisplayVersion, os.OSBranch, workFlowType: TR.WorkFlowType.DownloadSoftpaqs);
                }
            }

            EditableMyProductsList = myProducts;
        }

        /// <summary>
        /// Syncs the editable MyProducts list and supported product list.  This method is necessary in order to update the edit control
        /// custom product list with correct names with names pulled in from local Supported Platforms API or if it is refreshed 
        /// from remote Supported Platform API.
        /// </summary>
        private void SyncEditableMyProductListAndSupportedProductList()
        {
            // ToDictionary throws on a duplicate SupportedOSID, and it runs outside the try block.
            var supportedOSDict = SupportedOSList.ToDictionary(o => o.SupportedOSID);

            try
            {
                ProductInfo[] products;
                // The list is snapshotted under the lock so it can be enumerated while other code
                // changes the collection.
                lock (EditableProductListLock)
                {
                    products = EditableMyProductsList.ToArray();
                }

                foreach (var product in products)
                {
                    // A saved product with no match by ProductID in the supported list is skipped,
                    // so the sync goes on for the remaining products.
                    var supportedProduct = SupportedProductList.FirstOrDefault(pi => pi.ProductID == product.ProductID);
                    if (supportedProduct is null) continue;
                    if (supportedProduct is not null)
                    {
                        product.Name = supportedProduct.Name;
                        product.SystemFamily = supportedProduct.SystemFamily;
                        product.SystemIdList = supportedProduct.SystemIdList;
                    }

                    foreach (var os in product.OSList)
                    {
                        if (supportedOSDict.TryGetValue(os.SupportedOSID, out var supportedOS))
                        {
                            os.Name = supportedOS.Name;
                            os.ReleaseID = supportedOS.ReleaseID;
                            os.OSVersion = supportedOS.OSVersion;
                            os.OSArchitecture = supportedOS.OSArchitecture;
                            os.OSDescription = supportedOS.OSDescription;
                            os.OSBranch = supportedOS.OSBranch;
                        }
                        var supportedInfo = supportedProduct.OSList.FirstOrDefault(oi => oi.SupportedOSID == os.SupportedOSID);
                        if (supportedInfo is not null)
                        {
                            supportedInfo.IsSelected = true;
                        }
                    }
                    // Comparing counts marks the search product fully checked only when the saved
                    // entry has every OS; otherwise it is set to indeterminate.
                    if (supportedProduct.OSList.Count == product.OSList.Count)
                    {
                        supportedProduct.IsSelected = true;
                    }
                    else
                    {
                        supportedProduct.IsSelected = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine("SyncEditableMyProductListAndSupportedProductList threw an Exception {0}", ex.Message);
            }

            OnPropertyChanged("EditableMyProductsList");
            OnPropertyChanged("SupportedProductList");
            // Sent even when the loop failed, so listeners always refresh after a sync.
            Messenger.Send(new UserSavedProductListChangedMessage("UserSavedProductListHasChanged"));
        }

        /// <summary>
        /// Sets the flag determining if the EditableMyProduct list has any products in it.  This flag is used
        /// to enable/disable the "Save" button in the edit control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void EditableMyProductsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var prodInfoCollection = sender as ObservableCollection<ProductInfo>;
            // The sender is used rather than the field, so an event from a list that has just been
            // replaced reports that list's own count.
            EditableMyProductListHasItems = prodInfoCollection != null && prodInfoCollection.Any();
        }

        /// <summary>
        /// Called when [supported product list collection change].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void SupportedProductList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Names the contains search string and not in editable my products list.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private bool NameContainsSearchStringAndNotInEditableMyProductsList(ProductInfo item)
        {
            return NameContainsSearchString(item)
                   && !EditableMyProductsList.Any(p => p.Name == item.Name);
        }
               
        /// <summary>
        /// Check if item has the required OS.  
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool NameContainsSearchStringAndNotAllProductOSAlreadySelected(ProductInfo item)
        {
            // A product already in the edit list is shown only while every stored entry with that
            // name has fewer OSes than the product; for example, a saved entry with 2 of 3 OSes
            // keeps it visible.
            bool valueFound = this.NameContainsSearchString(item);
            var result = EditableMyProductsList.Where(p => p.Name == item.Name);
            if (result.Count() == 0)
            {
                return valueFound;
            }
            foreach(var r in result)

            {
                valueFound = valueFound && r.OSList.Count() < item.OSList.Count();
            }
            return valueFound;

        }
        /// <summary>
        /// Naming confusing, but will return a list of Product Selections
        /// not already added to editable list. Additinoal check is code if those that haven't been fully
        /// added, has a sufficient number of Selected OS to be added to list.
        /// </summary>
        /// <param name="item">Product Information, used as Parent container for OS items</param>
        /// <returns></returns>
        private bool NameContainsSearchStringAndOSFilterAndNotAllProductOSAlreadySelected(ProductInfo item)
        {
            // Same rule as the filter above, with the selected OS filter also required to match.
            bool valueFound = this.NameContainsSearchString(item) && this.OSListContainsSelectedOSFilter(item);
            var result = EditableMyProductsList.Where(p => p.Name == item.Name);
            if (result.Count() == 0)
            {
                return valueFound;
            }
            foreach (var r in result)

            {
                valueFound = valueFound && r.OSList.Count() < item.OSList.Count();
            }
            return valueFound;

        }
        #endregion
    }
}
