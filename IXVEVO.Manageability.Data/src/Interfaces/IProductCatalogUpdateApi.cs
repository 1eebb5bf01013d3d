using IXVEVO.Manageability.Data.Models.SdmProductCatalogUpdate;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// Interface for Product Catalog Update resource.
    /// </summary>
    public interface IProductCatalogUpdateApi
    {
        // Methods

        IEnumerable<DelSoftpaq> GetProductCatalogUpdates();

        /// <summary>
        /// Filters the update entries to a single softpaq id.
        /// </summary>
        IEnumerable<DelSoftpaq> GetProductCatalogUpdates(string softpaqId);

        /// <summary>
        /// Returns the catalog update document as a whole, not the individual entries.
        /// </summary>
        ProductCatalogUpdate GetCatalogUpdate();

        /// <summary>
        /// Commits any changes.
        /// </summary>
        void Save();
    }
}
