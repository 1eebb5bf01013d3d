/*
 * Reads and rewrites product model XML documents stored as entries of a zip archive, where each
 * model's entry is named after its numeric Id plus .xml. The archive is opened anew on each call,
 * read-only for lookups and in update mode for Save, so no handle stays open between calls. All
 * three GetProductModel overloads reduce to a long Id and go through GetProductModelFromZip. Save
 * finds the matching entry, swaps in the new ProductModel and writes a fresh entry at the same
 * path.
 */
using System;
using System.IO.Compression;
using System.Linq;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmProductModel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Data.DAL.SdmProductModelDAL
{
    internal class FileInfoProductModel : IProductModelApi
    {
        private System.IO.FileInfo _fileInfo;
        private readonly ILogger _logger;

        public FileInfoProductModel(System.IO.FileInfo fileInfo, ILogger logger = default)
        {
            _logger = logger ?? NullLogger.Instance;

            this._fileInfo = fileInfo ?? throw new ArgumentNullException(nameof(fileInfo));

            // Only the extension is checked here; whether the file exists or is a readable archive
            // shows up when an operation opens it.
            if (!this._fileInfo.Extension.EqualsIgnoreCase(".zip"))
            {
                _logger.LogError($"Invalid file type, only zip file can be used.", nameof(_fileInfo));
                throw new ArgumentException($"Invalid file type, only zip file can be used.", nameof(_fileInfo));
            }
        }

        public SdmProductModel GetProductModel(string modelId)
        {
            // The string must parse as a long: for example "12345" looks up the entry 12345.xml,
            // while "abc" is logged and rejected.
            if (!modelId.IsValidLong())
            {
                _logger.LogError($"Value is not a valid long number", nameof(modelId));
                throw new ArgumentException($@"Value is not a valid long number", nameof(modelId));
            }

            return GetProductModel(modelId.ToLong());
        }

        public SdmProductModel GetProductModel(long modelId)
        {
            return GetProductModelFromZip(modelId);
        }

        public SdmProductModel GetProductModel(SdmProductModel productModel)
        {
            // Only productModel.Id is used, and a freshly read model is returned in place of the
            // one passed in.
            return GetProductModelFromZip(productModel.Id.ToLong());
        }

        public void Save(SdmProductModel model)
        {
            using (ZipArchive archive = ZipFile.Open(_fileInfo.FullName, ZipArchiveMode.Update))
            {
                // Names are copied into a list first because deleting and creating entries while
                // enumerating archive.Entries would change the collection being iterated.
                var entryNames = archive.Entries.Select(entry => entry.FullName).ToList();

                foreach (var entryName in entryNames)
                {
                    var archiveEntry = archive.GetEntry(entryName);

                    // Matching uses Name, the part after any folder path, with case ignored, so a
                    // model stored inside a folder still matches.
                    if (!archiveEntry.IsNull() && archiveEntry.Name.EqualsIgnoreCase($"{model.Id}.xml"))
                    {
                        var content = archiveEntry.Open().ReadToEnd();
                        // The whole root document is deserialized so that only its ProductModel is
                        // replaced and the rest of the root object is carried into the rewritten
                        // entry.
                        var productModelRoot = content.DeserializeXml<ProductModelRoot>();

                        if (!productModelRoot.IsNull())
                        {
                            // Filename takes FullName, so the new entry is created at the same
                            // path as the one being removed, folder included.
                            productModelRoot.Filename = archiveEntry.FullName;
                            productModelRoot.ProductCatalog.ProductModel = model;

                            content = productModelRoot.Serialize();
                            // Deleting and then recreating the entry replaces its content
                            // entirely, so a shorter document leaves none of the old bytes behind.
                            archiveEntry.Delete();

                            using (var writer = new System.IO.StreamWriter(archive.CreateEntry(productModelRoot.Filename).Open()))
                            {
                                writer.Write(content);
                            }

                            // Only the first matching entry that deserializes is rewritten; if
                            // none matches, no entry is added and no error is raised.
                            break;
                        }
                    }
                    else
                        continue;
                }
            }
        }

        /// <summary>
        /// Matches the entry named "&lt;Id&gt;.xml" (case-insensitive), as Save does; the first hit
        /// in archive order wins. Returns null when no entry matches.
        /// </summary>
        private SdmProductModel GetProductModelFromZip(long modelId)
        {
            using (var archive = ZipFile.OpenRead(_fileInfo.FullName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.Name.EqualsIgnoreCase($"{modelId}.xml"))
                    {
                        var productModelRoot = entry.Open().ReadToEnd().DeserializeXml<ProductModelRoot>();
                        // Here Filename is set to Name without the folder path, and only the
                        // ProductModel part of the root is returned.
                        productModelRoot.Filename = entry.Name;
                        return productModelRoot.ProductCatalog.ProductModel;
                    }
                }
            }
            return null;
        }
    }
}
