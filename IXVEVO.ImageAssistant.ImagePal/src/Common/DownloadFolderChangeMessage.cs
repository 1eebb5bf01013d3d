using CommunityToolkit.Mvvm.Messaging.Messages;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Receipt message that user download folder selection has changed.
    /// The message includes the new folder, so the recipient can update the view text.
    /// </summary>
    public class DownloadFolderChangeMessage : ValueChangedMessage<string>
    {
        public DownloadFolderChangeMessage(string name) : base(name)
        {
            FolderName = name;
        }

        /// <summary>
        /// Name of the downloaded folder which is selected to be displayed/shown
        /// </summary>
        public string FolderName { get; set; }
    }
}
