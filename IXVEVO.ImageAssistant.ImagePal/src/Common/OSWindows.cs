using System;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// What all Windows releases share: the architecture and branch names the configuration keys
    /// and reference file names carry.
    /// </summary>
    public class OSWindows
    {
        /// <summary>
        /// The bits of a 32-bit OS as the keys hold them ("32-bit" in a capture gives "32").
        /// </summary>
        public const string ARCHITECTURE_32 = "32";

        /// <summary>
        /// The branch of the embedded editions (Windows Embedded POSReady, Windows 10 IoT).
        /// </summary>
        public const string BRANCH_EMBEDDED = "embedded";

        private const string BRANCH_LTSC = "ltsc";

        /// <summary>
        /// The branch an OS description (the OS caption) names, or an empty string for the
        /// general editions. Example: "Microsoft Windows Embedded POSReady 7" gives "embedded",
        /// "Microsoft Windows 10 Enterprise LTSC" gives "ltsc".
        /// </summary>
        public static string BranchFromDescription(string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                return string.Empty;
            }

            if (description.IndexOf("Embedded", StringComparison.OrdinalIgnoreCase) >= 0 ||
                description.IndexOf("POSReady", StringComparison.OrdinalIgnoreCase) >= 0 ||
                description.IndexOf("IoT", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return BRANCH_EMBEDDED;
            }

            if (Utilities.IsLongTermSupportBranch(description))
            {
                return BRANCH_LTSC;
            }

            return string.Empty;
        }
    }
}
