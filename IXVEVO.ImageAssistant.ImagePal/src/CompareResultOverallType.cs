namespace IXVEVO.ImageAssistant.ImagePal
{
    /// <summary>
    /// The overall rating of a compared area. A higher value is more severe, so a rating is only
    /// ever raised by comparing with &lt;.
    /// </summary>
    public enum CompareResultOverallType
    {
        Good,
        Warning,
        Error,
        /// <summary>
        /// The colours the rating is shown in.
        /// </summary>
        Yellow = Warning,
        Red = Error,
    }
}
