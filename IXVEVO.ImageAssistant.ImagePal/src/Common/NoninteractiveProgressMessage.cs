namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Receipt message that NoninteractiveProgressHelper should set new progress value.
    /// </summary>
    public class NoninteractiveProgressMessage
    {
        /// <summary>
        /// Update to the indicated title and message, then set progress value to this value.
        /// </summary>
        public const double GO_TO_MAX_VALUE = 0;

        public string MessageTitle;
        public string MessageDetail;
        public double Step;

        public NoninteractiveProgressMessage(string message, double step = GO_TO_MAX_VALUE, string title = null)
        {
            MessageTitle = title;
            MessageDetail = message;
            Step = step;
        }
    }
}
