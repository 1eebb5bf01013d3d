using IXVEVO.Manageability.Data.Models.ReferenceCdsModels;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// Interface for Reference Cds resource.
    /// </summary>
    public interface IReferenceCdsApi
    {
        // Methods

        ReferenceCds GetAdvisories(string systemId);

        /// <summary>
        /// Gets a single advisory document for a system.
        /// </summary>
        DocReferenceCds GetAdvisory(string systemId, string documentId);

        /// <summary>
        /// Persists the whole advisory set.
        /// </summary>
        void Save(ReferenceCds referenceCds);
    }
}
