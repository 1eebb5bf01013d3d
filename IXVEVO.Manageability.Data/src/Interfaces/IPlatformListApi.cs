using IXVEVO.Manageability.Data.Models.PlatformListModels;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// A library interface containing all platform list related properties and methods.
    /// </summary>
    public interface IPlatformListApi
    {
        // Methods

        Platform GetPlatform(int productModelId);

        /// <summary>
        /// The predicate is applied to Platform objects in memory because it is a delegate, not an
        /// expression.
        /// </summary>
        IEnumerable<Platform> GetPlatforms(System.Func<Platform, bool> predicate);

        /// <summary>
        /// Selects platforms by system id text instead of by product model id.
        /// </summary>
        IEnumerable<Platform> GetPlatforms(string systemId);

        /// <summary>
        /// Returns the OS entries linked to a single product model.
        /// </summary>
        IEnumerable<PlatformOs> GetPlatformOses(int productModelId);

        /// <summary>
        /// Commits any changes.
        /// </summary>
        void Save();
    }
}
