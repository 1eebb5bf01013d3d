namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// What the platform list's operating systems imply beyond their fields.
    /// </summary>
    public static class PlatformList
    {
        public static class OsWin11
        {
            /// <summary>
            /// The first build of Windows 11, which still reports version 10.0.
            /// </summary>
            public const int WIN11_INIT_BUILDID = 22000;

            /// <summary>
            /// True for a Windows build number ("22621") from the first Windows 11 build on.
            /// </summary>
            public static bool IsWindows11(string buildId)
            {
                return int.TryParse(buildId?.Trim(), out int build) && build >= WIN11_INIT_BUILDID;
            }
        }
    }
}
