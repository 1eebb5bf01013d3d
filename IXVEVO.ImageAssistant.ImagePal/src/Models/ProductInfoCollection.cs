using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// A list of products for the product views, with the commands their product and operating
    /// system check boxes run. The user's own list (My Products) is saved to and read from
    /// MyProductList.xml in the user's application data.
    /// </summary>
    public class ProductInfoCollection : ObservableCollection<ProductInfo>
    {
        private const string FILENAME = "MyProductList.xml";

        public ProductInfoCollection()
        {
        }

        public ProductInfoCollection(RelayCommand<ProductInfo> productSelectedCommand)
        {
            ProductSelectedCommand = productSelectedCommand;
        }

        public ProductInfoCollection(IEnumerable<ProductInfo> products, RelayCommand<ProductInfo> productSelectedCommand, RelayCommand<OSInfo> osSelectedCommand)
            : base(products)
        {
            ProductSelectedCommand = productSelectedCommand;
            OSSelectedCommand = osSelectedCommand;
        }

        /// <summary>
        /// Run by a product's check box, with the product.
        /// </summary>
        public RelayCommand<ProductInfo> ProductSelectedCommand { get; }

        /// <summary>
        /// Run by an operating system's check box, with the operating system.
        /// </summary>
        public RelayCommand<OSInfo> OSSelectedCommand { get; }

        public static string MyProductListFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                typeof(ProductInfoCollection).Assembly.GetName().Name, FILENAME);

        /// <summary>
        /// Clears the selection of the product of this list with the product's id, and of its
        /// operating systems.
        /// </summary>
        public void ClearSelectionFlags(ProductInfo product)
        {
            foreach (var item in this.Where(p => p.ProductID == product.ProductID))
            {
                item.SetIsSelectedWithoutToggle(false);
                item.OSList.ForEach(os => os.IsSelected = false);
            }
        }

        public bool FindItemWithProductIdAndName(string productId, string name, out ProductInfo product)
        {
            product = this.FirstOrDefault(p => p.ProductID == productId && p.Name == name);
            return product != null;
        }

        /// <summary>
        /// Saves the list as the user's My Products list.
        /// </summary>
        public void SerializeItems()
        {
            var root = new XElement("MyProducts",
                this.Select(p => new XElement("Product",
                    new XAttribute("Id", p.ProductID ?? string.Empty),
                    new XAttribute("Name", p.Name ?? string.Empty),
                    new XAttribute("SystemFamily", p.SystemFamily ?? string.Empty),
                    new XAttribute("DPBCompliant", p.DPBCompliant),
                    p.SystemIdList.Select(id => new XElement("SystemId", id)),
                    p.OSList.Select(os => new XElement("OS",
                        new XAttribute("Id", os.SupportedOSID ?? string.Empty),
                        new XAttribute("Name", os.Name ?? string.Empty),
                        new XAttribute("ReleaseId", os.ReleaseID ?? string.Empty),
                        new XAttribute("DisplayVersion", os.DisplayVersion ?? string.Empty),
                        new XAttribute("Version", os.OSVersion ?? string.Empty),
                        new XAttribute("Build", os.OsBuildId ?? string.Empty),
                        new XAttribute("Architecture", os.OSArchitecture ?? string.Empty),
                        new XAttribute("Description", os.OSDescription ?? string.Empty),
                        new XAttribute("Selected", os.IsSelected))))));

            Directory.CreateDirectory(Path.GetDirectoryName(MyProductListFile));
            root.Save(MyProductListFile);
        }

        /// <summary>
        /// Replaces the list's products with copies of those of source, or, without a source,
        /// with the saved My Products list. A saved list that does not exist yet is logged
        /// unless that is expected.
        /// </summary>
        public void DeserializeItems(ProductInfoCollection source = null, bool missingFileExpected = false)
        {
            var products = source?.Select(p => p.Clone()).ToList() ?? Load(missingFileExpected);
            Clear();
            products.ForEach(Add);
        }

        private static List<ProductInfo> Load(bool missingFileExpected)
        {
            var products = new List<ProductInfo>();
            if (!File.Exists(MyProductListFile))
            {
                if (!missingFileExpected)
                {
                    Logger.Default.WriteLine($"No saved product list at {MyProductListFile}");
                }
                return products;
            }

            try
            {
                foreach (var element in XElement.Load(MyProductListFile).Elements("Product"))
                {
                    var product = new ProductInfo
                    {
                        ProductID = (string)element.Attribute("Id"),
                        Name = (string)element.Attribute("Name"),
                        SystemFamily = (string)element.Attribute("SystemFamily"),
                        DPBCompliant = (bool?)element.Attribute("DPBCompliant") ?? false,
                        SystemIdList = element.Elements("SystemId").Select(e => e.Value).ToList(),
                    };
                    foreach (var os in element.Elements("OS"))
                    {
                        var info = new OSInfo((string)os.Attribute("Name"), (string)os.Attribute("ReleaseId"), (string)os.Attribute("Build"),
                                              (string)os.Attribute("DisplayVersion"), (string)os.Attribute("Id"), (string)os.Attribute("Version"),
                                              (string)os.Attribute("Architecture"), (string)os.Attribute("Description"), ref product)
                        {
                            IsSelected = (bool?)os.Attribute("Selected") ?? true,
                        };
                        product.OSList.Add(info);
                    }
                    product.SetIsSelectedWithoutToggle(product.OSList.All(os => os.IsSelected) ? true : product.OSList.Any(os => os.IsSelected) ? (bool?)null : false);
                    products.Add(product);
                }
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine($"The saved product list {MyProductListFile} cannot be read: {ex.Message}");
            }
            return products;
        }
    }
}
