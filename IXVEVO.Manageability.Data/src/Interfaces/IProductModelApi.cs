using IXVEVO.Manageability.Data.Models.SdmProductModel;

namespace IXVEVO.Manageability.Data.Interfaces
{
    /// <summary>
    /// A library interface containing all model related properties and methods.
    /// </summary>
    public interface IProductModelApi
    {
        // Methods

        SdmProductModel GetProductModel(string modelId);

        /// <summary>
        /// Numeric overload of the string-keyed lookup.
        /// </summary>
        SdmProductModel GetProductModel(long modelId);

        /// <summary>
        /// Looks up using an existing model instance as the key.
        /// </summary>
        SdmProductModel GetProductModel(SdmProductModel productModel);

        /// <summary>
        /// Persists the given model.
        /// </summary>
        void Save(SdmProductModel model);
    }
}
