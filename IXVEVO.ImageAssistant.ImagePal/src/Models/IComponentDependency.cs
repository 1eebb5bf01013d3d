using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// Something a component needs before it can be installed.
    /// </summary>
    public interface IComponentDependency
    {
        string DisplayName { get; }

        /// <summary>
        /// Whether the recommendations meet the dependency; null when they cannot tell.
        /// </summary>
        bool? Evaluate(Recommendations recommendations);
    }
}
