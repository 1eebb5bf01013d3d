using IXVEVO.ImageAssistant.ImagePal.Models;
using CommunityToolkit.Mvvm.Messaging;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Target lets receivers ignore selections meant for another view.
    /// </summary>
    public class OSFilterSelectionMessage
    {
        public object Target { get; set; }
        public OSInfo SelectedOS { get; set; }
        public int SelectedIndex { get; set; }
        /// <summary>
        /// True to show every platform; false to show only platforms that can generate a driver pack bundle.
        /// </summary>
        public bool ShowNonDPBCompliantPlatforms { get; set; }
    }
}
