/*
 * Checks a product model zip archive path up front, then forwards every product model read and
 * write to a FileInfoProductModel created in Init. The checks run in the order null, extension,
 * existence, so a missing file with the wrong extension reports the extension problem. The backend
 * repeats the extension check when it is built.
 */
using System;
using System.IO;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmProductModel;
using Microsoft.Extensions.Logging;

namespace IXVEVO.Manageability.Data.DAL.SdmProductModelDAL
{
    public sealed class ProductModelDal : DataAccessBase<IProductModelApi>, IProductModelApi
    {
        public ProductModelDal(System.IO.FileInfo fileInfo, ILogger logger = default) : base(logger)
        {
            if (fileInfo.IsNull())
            {
                throw new ArgumentNullException(nameof(fileInfo));
            }

            // An ordinal, case-ignoring EndsWith on Name accepts "Models.ZIP" but rejects
            // "Models.zip.bak".
            if (!fileInfo.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($@"The file is not a zip file {fileInfo.Name}");
            }

            // Existence is checked only at construction, so a file removed afterwards fails only
            // when the backend opens the archive.
            if(!fileInfo.Exists)
                throw new ArgumentException($@"File {fileInfo.FullName} does not exist");

            Init(fileInfo);
        }

        protected override void Init(object transportType, params object[] args)
        {
            // args is not read, and any transport type other than FileInfo is rejected.
            if (transportType is System.IO.FileInfo fileInfo)
            {
                InterfaceApi = new FileInfoProductModel(fileInfo, logger: Logger);
            }
            else
                throw new ArgumentException($"Unsupported transport type: {transportType.GetType()}");
        }

        public SdmProductModel GetProductModel(string modelId)
        {
             return InterfaceApi.GetProductModel(modelId);
        }
        public SdmProductModel GetProductModel(long modelId)
        {
              return InterfaceApi.GetProductModel(modelId);
        }

        public SdmProductModel GetProductModel(SdmProductModel productModel)
        {
              return InterfaceApi.GetProductModel(productModel);
        }

        public void Save(SdmProductModel model)
        {
            InterfaceApi.Save(model);
        }
    }
}
