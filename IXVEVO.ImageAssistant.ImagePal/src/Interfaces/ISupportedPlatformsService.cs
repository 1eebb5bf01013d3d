using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.Interfaces
{
    /// <summary>
    /// Gets the supported platform list into SupportedPlatforms.Items and tells the views.
    /// </summary>
    public interface ISupportedPlatformsService
    {
        /// <summary>
        /// Downloads the list, with a progress window, unless it is there already (or force).
        /// </summary>
        void Download(bool force = false);

        /// <summary>
        /// Runs the given supported platforms job and waits for it.
        /// </summary>
        void Download(WebDownloadJob job);
    }
}
