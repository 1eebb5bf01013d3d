/*
 * Answers lookups over a product catalog held in memory as one ModelCatalogRoot: languages,
 * operating systems, softpaqs, hardware and product models. The catalog is either deserialized
 * from an XML file, whose location is kept so Save can write it back, or passed in already built.
 * Product model queries flatten the tree of product lines, families and models before filtering.
 * Single-item lookups return the default, null, when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmModelCatalog;

namespace IXVEVO.Manageability.Data.DAL.SdmModelCatalogDAL
{
    /// <summary>
    /// Every query reads the one catalog root built in the constructor, and nothing is reloaded
    /// afterwards, so later edits to the file are not seen until a new instance is created.
    /// </summary>
    internal class XmlModelCatalog : IModelCatalogApi
    {
        private readonly ModelCatalogRoot _modelCatalog;
        /// <summary>
        /// Only the file constructor sets this, and the other constructor leaves it null.
        /// </summary>
        private FileInfo _modelCatalogFile;
        private readonly ILogger _logger;

        public XmlModelCatalog(FileInfo modelCatalogFile, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;

            if (modelCatalogFile.IsNull())
                throw new ArgumentNullException(nameof(modelCatalogFile));

            _modelCatalogFile = modelCatalogFile;
            // The file is read and parsed once, here, and all later queries work on this object.
            _modelCatalog = modelCatalogFile.ReadAllText().DeserializeXml<ModelCatalogRoot>();
            // Records the full path on the root itself, so the loaded catalog carries the name of
            // the file it came from.
            _modelCatalog.Filename = modelCatalogFile.FullName;
        }

        /// <summary>
        /// Serves a catalog already loaded elsewhere (a database row); Save is left to that source.
        /// </summary>
        public XmlModelCatalog(ModelCatalogRoot modelCatalog, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;
            // No file is kept on this path, and the root's Filename stays as the caller set it.
            _modelCatalog = modelCatalog ?? throw new ArgumentNullException(nameof(modelCatalog));
        }

        public List<Language> GetAllLanguage() => _modelCatalog.ProductCatalog.Languages;

        public List<OS> GetAllOS() => _modelCatalog.ProductCatalog.OperatingSystems;

        /// <summary>
        /// With ?., a catalog that has no Languages list yields null instead of throwing, the same
        /// result as an id that is not found.
        /// </summary>
        public Language GetLanguage(int id) => _modelCatalog.ProductCatalog.Languages?.FirstOrDefault(q => q.Id == id);

        public OS GetOS(string osId) => _modelCatalog.ProductCatalog.OperatingSystems?.FirstOrDefault(q => q.Id == osId);

        /// <summary>
        /// Get Hp Operating System Detail
        /// </summary>
        /// <param name="hpOsCode">Url Encoded os version as specified by microsoft tool - szHPOsID parameter getOsIDList</param>
        public OS GetOSInfo(string hpOsCode) => _modelCatalog.ProductCatalog.OperatingSystems?.FirstOrDefault(q => q.SSMName == hpOsCode);

        /// <summary>
        /// Walks every line, then each family in it, then each model in that family, and returns
        /// the first model whose Id equals productModelId by ==. For strings that comparison is
        /// case-sensitive, unlike the softpaq lookup.
        /// </summary>
        public ProductModel GetProductModel(string productModelId) =>
            _modelCatalog.ProductCatalog.ProductLines
                .SelectMany(productLine => productLine.ProductFamily, (productLine, productFamily) => new { productLine, productFamily })
                .SelectMany(i => i.productFamily.ProductModel, (i, productModel) => new { i, productModel })
                .Where(i => i.productModel.Id == productModelId)
                .Select(i => i.productModel)
                .FirstOrDefault();

        /// <summary>
        /// Get softpaq detail
        /// </summary>
        public Softpaq GetSoftPaq(string id) => _modelCatalog.ProductCatalog.Softpaqs?.FirstOrDefault(q => q.Id.EqualsIgnoreCase(id));

        /// <summary>
        /// Get Softpaq Detail using matching operating system
        /// </summary>
        public List<Softpaq> GetSoftPaqs(string hpOsId) => _modelCatalog.ProductCatalog.Softpaqs
            ?.Where(q => q.SupportedOS.Contains(hpOsId, StringComparison.OrdinalIgnoreCase)).ToList();

        public void Save()
        {
            // Writes the whole in-memory catalog back to the file given to the first constructor,
            // replacing its text.
            _modelCatalogFile.WriteAllText(_modelCatalog.Serialize());
        }

        /// <summary>
        /// This uses the same flattening as GetProductModel but applies no filter, so a model
        /// listed under two families appears twice.
        /// </summary>
        public List<ProductModel> GetProductModels() =>
            _modelCatalog.ProductCatalog.ProductLines
                .SelectMany(productLine => productLine.ProductFamily, (productLine, productFamily) => new { productLine, productFamily })
                .SelectMany(i => i.productFamily.ProductModel, (i, productModel) => productModel)
                .ToList();

        /// <summary>
        /// Name is matched case-insensitively, so searchString "book" matches a model named
        /// "Notebook 15".
        /// </summary>
        public List<ProductModel> GetProductModelsWithNameContains(string searchString) =>
            _modelCatalog.ProductCatalog.ProductLines
                .SelectMany(productLine => productLine.ProductFamily, (productLine, productFamily) => new { productLine, productFamily })
                .SelectMany(i => i.productFamily.ProductModel, (i, productModel) => new { i, productModel })
                .Where(i => i.productModel.Name.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                .Select(i => i.productModel).ToList();

        /// <summary>
        /// Get Product Models using os id 
        /// </summary>
        public List<ProductModel> GetProductModels(string osId, bool dpbCompliant = true) =>
            _modelCatalog.ProductCatalog.ProductLines
                .SelectMany(productLine => productLine.ProductFamily, (productLine, productFamily) => new { productLine, productFamily })
                .SelectMany(i => i.productFamily.ProductModel, (i, productModel) => new { i, productModel })
                .Where(i => i.productModel.DPBCompliant.ToBoolean() == dpbCompliant
                            && i.productModel.SupportedOsId.Contains(osId, StringComparison.OrdinalIgnoreCase))
                .Select(i => i.productModel).ToList();

        /// <summary>
        /// Get all softpaqs listed in model catalog file
        /// </summary>
        public List<Softpaq> GetAllSoftPaqs() => _modelCatalog.ProductCatalog.Softpaqs;

        /// <summary>
        /// Returns every hardware entry whose SoftPaqId matches, ignoring case. An unknown id gives
        /// an empty list, not null.
        /// </summary>
        public List<Hardware> GetHardware(string softpaqId) => _modelCatalog.ProductCatalog.Hardware
                                                               .Where(q => q.SoftPaqId.EqualsIgnoreCase(softpaqId)).ToList();

        public List<Hardware> GetAllHardware() => _modelCatalog.ProductCatalog.Hardware;

    }
}
