namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// A request for a reference file that goes with a driver pack analysis.
    /// </summary>
    public class ReferenceFileRequest
    {
    }
}
