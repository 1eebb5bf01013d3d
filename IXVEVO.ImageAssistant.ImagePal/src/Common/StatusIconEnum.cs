namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Status values that the status converters turn into icons.
    /// </summary>
    public enum StatusIconEnum
    {
        TARGET,
        BASELINE,
        UPDATED_REFERENCE,
        SAME,
        DIFF,
        OLD,
        WARNING,
        ACTION_REQUIRE,
        ERROR,
        Not_Applicable,
    }
}
