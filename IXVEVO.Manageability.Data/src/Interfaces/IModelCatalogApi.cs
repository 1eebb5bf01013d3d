using IXVEVO.Manageability.Data.Models.SdmModelCatalog;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// A library interface containing all model catalog related properties and methods.
    /// </summary>
    public interface IModelCatalogApi
    {
        // Methods

        /// <summary>
        /// Returns a language row based on the provided id.
        /// </summary>
        /// <param name="id">The language id to search on.</param>
        /// <returns>The found Language otherwise a null result.</returns>
        Language GetLanguage(int id);

        /// <summary>
        /// Returns every language row. GetLanguage(int) looks up a single row.
        /// </summary>
        List<Language> GetAllLanguage();

        /// <summary>
        /// Returns an OS row based on the provided system id.
        /// </summary>
        /// <param name="osId">The OS id to search on.</param>
        /// <returns>The found OS object otherwise a null result.</returns>
        OS GetOS(string osId);

        /// <summary>
        /// Returns an OS row based on the provided system id.
        /// </summary>
        /// <param name="hpOsCode">The IXVEVO OS code to search on.</param>
        /// <returns>The found OS object otherwise a null result.</returns>
        OS GetOSInfo(string hpOsCode);

        /// <summary>
        /// Returns every OS row, unlike GetOS and GetOSInfo, which return one row or null.
        /// </summary>
        List<OS> GetAllOS();

        /// <summary>
        /// Returns a ProductModel row based on the provided product model id.
        /// </summary>
        /// <param name="productModelId">The product model id to search on.</param>
        /// <returns>The found Product Model otherwise a null result.</returns>
        ProductModel GetProductModel(string productModelId);

        /// <summary>
        /// Returns all ProductModels that match the OS id provided.  Note the PCs represented are DPB compliant, meaning
        /// that mbsa supports those systems.  To get every PC found in the database (including even the non DPB), set
        /// the DPB flag to false.
        /// </summary>
        /// <param name="osId">The OS id to search on.</param>
        /// <param name="dpbCompliant">Flag to indicate whether to get only those PCs that are DPB compliant (the default value) or not.</param>
        List<ProductModel> GetProductModels(string osId, bool dpbCompliant = true);

        /// <summary>
        /// Returns all ProductModels that are supported by MBSA.  Note the PCs represented are DPB compliant, meaning that
        /// mbsa supports those systems.
        /// </summary>
        List<ProductModel> GetProductModels();

        /// <summary>
        /// Returns all ProductModels that matches a portion of the PC model name.
        /// </summary>
        /// <param name="searchString">The portion of the PC model name to search on.</param>
        List<ProductModel> GetProductModelsWithNameContains(string searchString);

        /// <summary>
        /// Returns a Softpaq row based on the provided IXVEVO Softpaq id.
        /// </summary>
        /// <param name="id">The IXVEVO Softpaq id to search on.</param>
        Softpaq GetSoftPaq(string id);

        /// <summary>
        /// Gets all the softpaqs belonging to an OS.
        /// </summary>
        List<Softpaq> GetSoftPaqs(string hpOsId);

        /// <summary>
        /// Gets all the softpaqs.
        /// </summary>
        List<Softpaq> GetAllSoftPaqs();

        /// <summary>
        /// Returns all the Hardware troubeshooter coverage support throughout our support.
        /// </summary>
        List<Hardware> GetHardware(string softpaqId);

        /// <summary>
        /// Returns all the Hardware troubeshooter coverage support throughout our support sorted by platform.
        /// </summary>
        List<Hardware> GetAllHardware();

        /// <summary>
        /// Commits any changes.
        /// </summary>
        void Save();

    }
}
