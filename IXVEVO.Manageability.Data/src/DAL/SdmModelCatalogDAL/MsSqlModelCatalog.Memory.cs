/*
 * Serves the model catalog from a database table: the first call to any query or to Save loads one
 * row, deserializes it into a ModelCatalogRoot and wraps it in an XmlModelCatalog, to which every
 * query then passes its arguments unchanged. The row is read once per instance, so later changes
 * to the table are not seen. Save serializes the same root object the wrapped catalog was built
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Models.SdmModelCatalog;

namespace IXVEVO.Manageability.Data.DAL.SdmModelCatalogDAL
{
    /// <summary>
    /// The catalog is the first row of the ModelCatalog table (Sql/Schema.sql), read on first use
    /// and served by XmlModelCatalog's in-memory logic; Save writes it back to that row.
    /// </summary>
    internal partial class MsSqlModelCatalog
    {
        private const string TABLE = "ModelCatalog";
        private ModelCatalogRoot _root;
        private XmlModelCatalog _modelCatalog;

        /// <summary>
        /// If Load throws, nothing is stored and the next access tries again.
        /// </summary>
        private XmlModelCatalog ModelCatalog => _modelCatalog ??= Load();

        public Language GetLanguage(int id) => ModelCatalog.GetLanguage(id);

        public List<Language> GetAllLanguage() => ModelCatalog.GetAllLanguage();

        public OS GetOS(string osId) => ModelCatalog.GetOS(osId);

        public OS GetOSInfo(string hpOsCode) => ModelCatalog.GetOSInfo(hpOsCode);

        public List<OS> GetAllOS() => ModelCatalog.GetAllOS();

        public ProductModel GetProductModel(string productModelId) => ModelCatalog.GetProductModel(productModelId);

        public List<ProductModel> GetProductModels(string osId, bool dpbCompliant = true) => ModelCatalog.GetProductModels(osId, dpbCompliant);

        public List<ProductModel> GetProductModels() => ModelCatalog.GetProductModels();

        public List<ProductModel> GetProductModelsWithNameContains(string searchString) => ModelCatalog.GetProductModelsWithNameContains(searchString);

        public Softpaq GetSoftPaq(string id) => ModelCatalog.GetSoftPaq(id);

        public List<Softpaq> GetSoftPaqs(string hpOsId) => ModelCatalog.GetSoftPaqs(hpOsId);

        public List<Softpaq> GetAllSoftPaqs() => ModelCatalog.GetAllSoftPaqs();

        public List<Hardware> GetHardware(string softpaqId) => ModelCatalog.GetHardware(softpaqId);

        public List<Hardware> GetAllHardware() => ModelCatalog.GetAllHardware();

        public void Save()
        {
            // Reads the row first when nothing was read yet, so Save writes back to it.
            _ = ModelCatalog;
            SqlDocumentTable.Write(_sqlConnection.ConnectionString, TABLE, _root.Filename, _root.Serialize());
        }

        private XmlModelCatalog Load()
        {
            // Read orders by Name, so this is the row with the smallest name; leaving after the
            // first row disposes the enumerator and closes the connection. An empty table yields a
            // default pair whose Key is null.
            var row = SqlDocumentTable.Read(_sqlConnection.ConnectionString, TABLE).FirstOrDefault();
            if (row.Key.IsNull())
            {
                throw new InvalidOperationException($"Table {TABLE} holds no model catalog");
            }

            _root = row.Value.DeserializeXml<ModelCatalogRoot>();
            // Keeping the row's name lets Save update that same row instead of adding a new one.
            _root.Filename = row.Key;
            return new XmlModelCatalog(_root, _logger);
        }
    }
}
