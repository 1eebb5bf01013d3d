/*
 * Loads a product catalog update XML file into memory once, at construction, and answers queries
 * about obsolete softpaqs from that in-memory object. Save serializes the same object back over
 * the file, so changes made to the object returned by GetCatalogUpdate are written out. Changes
 * made to the file after construction are not picked up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmProductCatalogUpdate;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IOPath = System.IO.Path;

namespace IXVEVO.Manageability.Data.DAL.SdmProductCatalogUpdateDAL
{
    internal class FileInfoProductCatalogUpdate: IProductCatalogUpdateApi
    {
        readonly FileInfo _fileInfo;
        readonly ProductCatalogUpdate _productCatalogUpdate;
        private readonly ILogger _logger;

        public FileInfoProductCatalogUpdate(FileInfo fileInfo, ILogger logger = default)
        {
            _logger = logger ?? NullLogger.Instance;

            if (fileInfo.IsNull())
                throw new ArgumentNullException(nameof(fileInfo));

            if (!fileInfo.Exists)
                throw new ArgumentException($@"File {fileInfo.FullName} does not exist");

            _fileInfo = fileInfo;

            // The whole file is read as UTF-8 and deserialized right away, so a constructed
            // instance always holds the parsed content.
            string input = _fileInfo.ReadAllText(Encoding.UTF8);

            _productCatalogUpdate = input.DeserializeXml<ProductCatalogUpdate>();
            // Filename records the full path on the loaded object, while Save writes to _fileInfo.
            _productCatalogUpdate.Filename = _fileInfo.FullName;
        }

        public IEnumerable<DelSoftpaq> GetProductCatalogUpdates()
        {
            // Yields null rather than an empty sequence when the catalog or its obsolete list is
            // absent.
            return  _productCatalogUpdate?.ProductCatalog?.ObsoleteSoftpaqs;
        }

        public IEnumerable<DelSoftpaq> GetProductCatalogUpdates(string softpaqId)
        {
            if (softpaqId.IsNull())
                throw new ArgumentNullException(nameof(softpaqId));

            // Where is lazy, so the Id comparison through EqualsIgnoreCase runs each time the
            // result is enumerated, not when this method returns.
            return _productCatalogUpdate?.ProductCatalog?.ObsoleteSoftpaqs?.Where(q => q.Id.EqualsIgnoreCase(softpaqId));
        }

        public ProductCatalogUpdate GetCatalogUpdate()
        {
            return _productCatalogUpdate;
        }

        public void Save()
        {
            // Overwrites the file with the serialized current state of the in-memory object.
            _fileInfo.WriteAllText(_productCatalogUpdate.Serialize());
        }
    }
}
