using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// How a solution is to be had, in the terms of the solution's type.
    /// </summary>
    public static class SolutionAvailability
    {
        /// <summary>
        /// The solution is a package downloaded from the web or the repository.
        /// </summary>
        public const Solution.SolutionType SolAvailableViaSoftPaq = Solution.SolutionType.Softpaq;
    }
}
