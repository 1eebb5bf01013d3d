namespace IXVEVO.Manageability.Core.DriverPack
{
    /// <summary>
    /// Indicates how to compress file contents
    /// </summary>
    public enum CompressionFormat
    {
        /// <summary>
        /// The order sets each member's integer value; insert new members only at the end if values
        /// are stored.
        /// </summary>
        Uncompressed,
        Cab,
        Zip,
        Wim
    }

}
