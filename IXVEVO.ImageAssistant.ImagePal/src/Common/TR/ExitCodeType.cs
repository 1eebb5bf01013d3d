/*
 * Numeric exit codes grouped into ranges: small values for basic outcomes, 0x100 and 0x200 for
 * recommendation results, decimal 3010 and 3020 for install results, and 0x1000 upward for error
 * groups.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Defines the Exit Codes to be used for command line interface.
    /// </summary>
    public enum ExitCodeType
    {
        NoError = 0,
        NotFound = 1,
        ExceptionOccurred = 2,
        InvalidCompany = 3,
        AuthenticodeFailed = 4,
        CertificateChainFailed = 5,
        /// <summary>
        /// Low digit 0 means all recommendations and 1 only selected ones, the same split as 0x200
        /// and 0x201.
        /// </summary>
        NoRecommendations = 0x100,
        NoRecommendationsSelected = 0x101,
        // Runs whose analysis found recommendations, all of them or those selected.
        WithRecommendations = 0x200,
        WithSelectedRecommendations = 0x201,
        /// <summary>
        /// Decimal, unlike its neighbours: 3010 is 0xBC2, outside every hex group.
        /// </summary>
        InstallRebootRequired = 3010,
        InstallFailed = 3020,

        // Error codes
        UnsupportedPlatform = 0x1000,
        InvalidParameters = 0x1001,
        NoInternetConnection = 0x1002,
        InvalidSPNumberInSPList = 0x1003,
        EmptyMyProductList = 0x1004,
        ParameterNoLongerSupported = 0x1005,
        InvalidArg = 0x1006,
        NotValidParam = 0x1007,
        SecureChannelError = 0x1008,
        SendFailError = 0x1009,
        CorruptedConfigFile = 0x100A,
        GenericOs = 0x100B,

        /// <summary>
        /// Failed operation steps start at 0x2000.
        /// </summary>
        FailedOperation = 0x2000,
        FailedImageCapture = 0x2001,
        FailedToCreateOutputFolder = 0x2002,
        FailedToCreateDownloadFolder = 0x2003,
        FailedToDownloadSupportedPlatformList = 0x2004,
        FailedToDownloadKB = 0x2005,
        FailedToCreateExtractFolder = 0x2006,
        FailedToDownloadSoftpaq = 0x2007,
        FailedToExtractSoftpaq = 0x2008,
        FailedToCreateBiosAdminPasswordFile = 0x2009,
        BiosPasswordCannotBeRemoved = 0x200A,
        DownloadFailed = 0x200B,
        UnpackFailed = 0x200C,

        /// <summary>
        /// Within the 0x3000 and 0x4000 groups, low digit 0 is an open failure and 1 invalid
        /// content.
        /// </summary>
        TargetFileOpenFailed = 0x3000,
        TargetFileInvalid = 0x3001,
        ReferenceFileOpenFailed = 0x4000,
        ReferenceFileInvalid = 0x4001,
        ReferenceFileUnsupportedWin10Release = 0x4002,
        ReferenceFileViaCommandLineInvalidPath = 0x4003,

        OSMigrationOSArchitectureNotSupported = 0x5000,
        /// <summary>
        /// The highest value, apart from all groups.
        /// </summary>
        Continue = 0x8000,
    }
}
