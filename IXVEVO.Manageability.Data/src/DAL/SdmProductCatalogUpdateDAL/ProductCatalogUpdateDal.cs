/*
 * Exposes product catalog update access by forwarding every call to an IProductCatalogUpdateApi
 * held in InterfaceApi. The backend is either supplied directly by the caller or, for a FileInfo,
 * built in Init as a FileInfoProductCatalogUpdate. That backend reads and parses the file
 * immediately, so a missing file fails while this object is being constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmProductCatalogUpdate;
using Microsoft.Extensions.Logging;

namespace IXVEVO.Manageability.Data.DAL.SdmProductCatalogUpdateDAL
{
    public sealed class ProductCatalogUpdateDal: DataAccessBase<IProductCatalogUpdateApi>, IProductCatalogUpdateApi
    {
        /// <summary>
        /// Hands a ready implementation to the base class and skips Init, so any
        /// IProductCatalogUpdateApi can stand behind this object.
        /// </summary>
        public ProductCatalogUpdateDal(IProductCatalogUpdateApi productCatalogUpdateApi, ILogger logger = default) : base(productCatalogUpdateApi, logger)
        {
        }

        public ProductCatalogUpdateDal(FileInfo fileInfo, ILogger logger = default) : base(logger)
        {
            Init(fileInfo);
        }

        protected override void Init(object transportType, params object[] args)
        {
            // Only FileInfo is accepted and args is not read.
            if (transportType is FileInfo fileInfo)
            {
                InterfaceApi = new FileInfoProductCatalogUpdate(fileInfo, Logger);
            }
            else
                throw new ArgumentException($"Unsupported transport type: {transportType.GetType()}");
        }

        public IEnumerable<DelSoftpaq> GetProductCatalogUpdates()
        {
            return InterfaceApi.GetProductCatalogUpdates();
        }

        public IEnumerable<DelSoftpaq> GetProductCatalogUpdates(string softpaqId)
        {
             return InterfaceApi.GetProductCatalogUpdates(softpaqId);
        }

        public ProductCatalogUpdate GetCatalogUpdate()
        {
            return InterfaceApi.GetCatalogUpdate();
        }

        public void Save()
        {
            InterfaceApi.Save();
        }
    }
}
