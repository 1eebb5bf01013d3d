/*
 * Gives one entry point for model catalog lookups (languages, operating systems, product models,
 * softpaqs and hardware), with the storage backend chosen once, at construction. Each constructor
 * passes its argument to Init, which stores either an XmlModelCatalog for a file or an
 * MsSqlModelCatalog for a SQL connection builder in InterfaceApi. Every public method then
 * forwards its arguments unchanged to that object, so results, nulls and exceptions come straight
 * from the chosen backend.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SdmModelCatalog;
using Microsoft.Extensions.Logging;
using Language = IXVEVO.Manageability.Data.Models.SdmModelCatalog.Language;

namespace IXVEVO.Manageability.Data.DAL.SdmModelCatalogDAL
{
    public sealed class ModelCatalogDal: DataAccessBase<IModelCatalogApi>, IModelCatalogApi
    {
        /// <summary>
        /// Init runs in the body, after base(logger) has completed, so the backend is built with
        /// whatever Logger the base exposes.
        /// </summary>
        public ModelCatalogDal(FileInfo file, ILogger logger = default) : base(logger)
        {
            Init(file);
        }

        public ModelCatalogDal(SqlConnectionStringBuilder sqlConnection, ILogger logger = default) : base(logger)
        {
            Init(sqlConnection);
        }

        /// <summary>
        /// Picks the backend by pattern matching on the runtime type of transportType, and args is
        /// not read. A null transportType matches neither type pattern and falls to the default
        /// branch, so it raises ArgumentException.
        /// </summary>
        protected override void Init(object transportType, params object[] args)
        {
            switch (transportType)
            {
                case FileInfo fileInfo:
                    InterfaceApi = new XmlModelCatalog(fileInfo, Logger); 
                    break;
                case SqlConnectionStringBuilder connection:
                    InterfaceApi = new MsSqlModelCatalog(connection, Logger); 
                    break;
                default:
                    throw new ArgumentException("Unsupported transport Type", nameof(transportType));
            }
        }


        public List<Language> GetAllLanguage()
        {
            return InterfaceApi.GetAllLanguage();
        }

        public List<OS> GetAllOS()
        {
            return InterfaceApi.GetAllOS();
        }

        public Language GetLanguage(int id)
        {
            return InterfaceApi.GetLanguage(id);
        }

        public OS GetOS(string osId)
        {
            return InterfaceApi.GetOS(osId);
        }

        public OS GetOSInfo(string hpOsCode)
        {
            return InterfaceApi.GetOSInfo(hpOsCode);
        }

        public ProductModel GetProductModel(string productModelId)
        {
            return InterfaceApi.GetProductModel(productModelId);
        }

        /// <summary>
        /// When a caller omits dpbCompliant, true is what reaches the backend.
        /// </summary>
        public List<ProductModel> GetProductModels(string osId, bool dpbCompliant = true)
        {
            return InterfaceApi.GetProductModels(osId, dpbCompliant);
        }

        public List<ProductModel> GetProductModels()
        {
            return InterfaceApi.GetProductModels();
        }

        public List<ProductModel> GetProductModelsWithNameContains(string searchString)
        {
            return InterfaceApi.GetProductModelsWithNameContains(searchString);
        }

        public Softpaq GetSoftPaq(string id)
        {
            return InterfaceApi.GetSoftPaq(id);
        }

        public List<Softpaq> GetSoftPaqs(string hpOsId)
        {
            return InterfaceApi.GetSoftPaqs(hpOsId);
        }

        /// <summary>
        /// What gets written depends on the backend chosen in Init: the XML file or the SQL
        /// connection.
        /// </summary>
        public void Save()
        {
            InterfaceApi.Save();
        }

        public List<Softpaq> GetAllSoftPaqs()
        {
            return InterfaceApi.GetAllSoftPaqs();
        }

        public List<Hardware> GetHardware(string softpaqId)
        {
            return InterfaceApi.GetHardware(softpaqId);
        }

        public List<Hardware> GetAllHardware()
        {
            return InterfaceApi.GetAllHardware();
        }
    }
}
