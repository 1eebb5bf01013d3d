namespace IXVEVO.ImageAssistant.ImagePal
{
    /// <summary>
    /// The outcome of the last operation reported for management.
    /// </summary>
    public enum LastOperationStatusType
    {
        Unknown,
        Success,
        Failure,
    }
}
