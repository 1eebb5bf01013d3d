// Example: opens each file-based data source of IXVEVO.Manageability.Data on the files named on
// the command line and prints what its facade returns. Usage: see Usage below and the README.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using IXVEVO.Manageability.Data.DAL.PlatformListDAL;
using IXVEVO.Manageability.Data.DAL.ReferenceCdsDAL;
using IXVEVO.Manageability.Data.DAL.ReferenceImageDAL;
using IXVEVO.Manageability.Data.DAL.SdmModelCatalogDAL;
using IXVEVO.Manageability.Data.DAL.SdmProductCatalogUpdateDAL;
using IXVEVO.Manageability.Data.DAL.SdmProductModelDAL;
using IXVEVO.Manageability.Data.DAL.SoftpaqInfoDAL;

namespace IXVEVO.Manageability.Data.Example
{
    internal static class Program
    {
        /// <summary>
        /// Each option is a kind and a path, optionally followed by a key, and any number of
        /// options may follow one another.
        /// </summary>
        private const string Usage =
            "Usage: IXVEVO.Manageability.Data.Example.exe (--kind path [key])...\n" +
            "  --platform-list file.xml|.zip|.cab [productModelId]\n" +
            "  --platform-list-stream file.xml|.zip|.cab [productModelId]\n" +
            "  --model-catalog file.xml [osId]\n" +
            "  --catalog-update file.xml [softpaqId]\n" +
            "  --product-model file.zip modelId\n" +
            "  --reference-cds folder systemId\n" +
            "  --reference-images folder\n" +
            "  --reference-image-stream file.xml|.zip|.cab\n" +
            "  --softpaq-info folder [softpaqId]";

        private static int Main(string[] args)
        {
            // Fewer than two arguments cannot name even one kind and its path, so the program
            // prints the usage and exits with 1.
            if (args.Length < 2)
            {
                Console.WriteLine(Usage);
                return 1;
            }

            // Steps over kind and path pairs. A final kind with no path after it fails the loop
            // test and is ignored.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string kind = args[i], path = args[i + 1];
                // A third argument that does not start with "--" is taken as the key, and ++i
                // skips it. For "--softpaq-info dir 123 --reference-images dir2", i goes from 0 to
                // 1 here and then to 3 through i += 2, which lands on "--reference-images".
                string key = i + 2 < args.Length && !args[i + 2].StartsWith("--") ? args[++i + 1] : null;
                Console.WriteLine($"== {kind} {path} {key}");
                switch (kind)
                {
                    case "--platform-list":
                        ShowPlatformList(new PlatformListDal(new FileInfo(path)), key);
                        break;
                    case "--platform-list-stream":
                        // The stream overload reads from a file opened here, which is closed once
                        // its output is printed.
                        using (var stream = File.OpenRead(path))
                        {
                            ShowPlatformList(new PlatformListDal(stream), key);
                        }

                        break;
                    case "--model-catalog":
                        var catalog = new ModelCatalogDal(new FileInfo(path));
                        Print("operating systems", catalog.GetAllOS());
                        Print("languages", catalog.GetAllLanguage());
                        Print("product models", catalog.GetProductModels());
                        Print("softpaqs", catalog.GetAllSoftPaqs());
                        Print("hardware", catalog.GetAllHardware());
                        // The per-OS queries run only when an OS id was given.
                        if (key != null)
                        {
                            Print($"DPB compliant product models for OS {key}", catalog.GetProductModels(key));
                            Print($"softpaqs for OS {key}", catalog.GetSoftPaqs(key));
                        }

                        break;
                    case "--catalog-update":
                        var update = new ProductCatalogUpdateDal(new FileInfo(path));
                        Print("catalog", update.GetCatalogUpdate().ProductCatalog);
                        // The softpaq-id overload is used only when a key was given.
                        Print("deleted softpaqs", key == null ? update.GetProductCatalogUpdates() : update.GetProductCatalogUpdates(key));
                        break;
                    case "--product-model":
                        // With no key this passes null. A missing model or OS list still prints
                        // "(none)" through the ?. chain and Print.
                        var model = new ProductModelDal(new FileInfo(path)).GetProductModel(key);
                        Print("product model", model);
                        Print("OS ids", model?.OperatingSystems?.Select(os => os.Id));
                        break;
                    case "--reference-cds":
                        // Only files matching "*.xml" in the folder are read.
                        var advisories = new ReferenceCdsDal(new DirectoryInfo(path), "*.xml").GetAdvisories(key);
                        Print("advisories", advisories);
                        Print("documents", advisories?.Documents);
                        break;
                    case "--reference-images":
                        // ToList reads every image while the source is still open, before the
                        // using block disposes it.
                        using (var images = new ReferenceImageDal(new DirectoryInfo(path)))
                        {
                            Print("reference images", images.GetReferenceImages().ToList());
                        }

                        break;
                    case "--reference-image-stream":
                        using (var images = new ReferenceImageDal(File.OpenRead(path)))
                        {
                            Print("reference images", images.GetReferenceImages().ToList());
                        }

                        break;
                    case "--softpaq-info":
                        var softpaqInfo = new SoftpaqInfoDal(new DirectoryInfo(path));
                        // The cast to object gives both branches of ?: one type. The predicate q
                        // => true takes every softpaq.
                        Print("softpaq info", key == null ? softpaqInfo.GetSoftpaqInfos(q => true).ToList() : (object)softpaqInfo.GetSoftpaqInfo(key));
                        break;
                    // An unknown kind prints the usage and exits with 1, skipping the remaining
                    // arguments; the pairs before it have already printed.
                    default:
                        Console.WriteLine(Usage);
                        return 1;
                }
            }

            // Reached only when every kind was recognized.
            return 0;
        }

        /// <summary>
        /// Lists every platform with its product names, then, with a key, that product's platform
        /// and OSes. The key must parse as an int, or int.Parse throws.
        /// </summary>
        private static void ShowPlatformList(PlatformListDal platformList, string productModelId)
        {
            foreach (var platform in platformList.GetPlatforms(p => true))
            {
                Print("platform", platform);
                Print("product names", platform.ProductNames);
            }

            if (productModelId != null)
            {
                Print($"platform of product {productModelId}", platformList.GetPlatform(int.Parse(productModelId)));
                Print($"OSes of product {productModelId}", platformList.GetPlatformOses(int.Parse(productModelId)));
            }
        }

        /// <summary>
        /// Prints a sequence one item per line and any other value beside its label, each through
        /// ToString. Strings are excluded because they enumerate as characters, and null shows
        /// "(none)".
        /// </summary>
        private static void Print(string label, object value)
        {
            if (value is IEnumerable items && !(value is string))
            {
                Console.WriteLine($"  {label}:");
                foreach (object item in items)
                {
                    Console.WriteLine($"    {item}");
                }
            }
            else
            {
                Console.WriteLine($"  {label}: {value ?? "(none)"}");
            }
        }
    }
}
