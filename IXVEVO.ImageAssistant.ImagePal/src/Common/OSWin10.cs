using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class OSWin10 : OSWindows
    {
        /// <summary>
        /// The Windows 10 releases by their code names, in release order.
        /// </summary>
        public enum ReleaseId
        {
            TH1,
            TH2,
            RS1,
            RS2,
            RS3,
            RS4,
            RS5,
            RS6,
            RS7,
            R20H1
        }

        // The version (the registry's ReleaseId) of each release, indexed by ReleaseId.
        private static readonly string[] Versions =
        {
            "1507", "1511", "1607", "1703", "1709", "1803", "1809", "1903", "1909", "2004"
        };

        /// <summary>
        /// The version of a release, e.g. RS5 gives "1809". With withReleaseName the code name
        /// follows in brackets: "1809 (RS5)". The version alone is also given back in version.
        /// </summary>
        public static string ToVersionRelease(ReleaseId releaseId, out string version, bool withReleaseName)
        {
            version = Versions[(int)releaseId];
            return withReleaseName ? string.Format("{0} ({1})", version, releaseId) : version;
        }

        /// <summary>
        /// Adds the release to an OS description: "Windows 10 Pro" and "22H2" give
        /// "Windows 10 Pro Version 22H2". An empty release leaves the description as it is.
        /// </summary>
        public static string AddVersionReleaseToDescription(string description, string releaseDisplay)
        {
            if (string.IsNullOrEmpty(releaseDisplay))
            {
                return description;
            }

            return string.Format("{0} {1}", description, string.Format(Strings.OS_RELEASEID_FMT, releaseDisplay));
        }

        public static string AddVersionReleaseToDescription(string description, ReleaseId releaseId)
        {
            return AddVersionReleaseToDescription(description, ToVersionRelease(releaseId, out _, false));
        }
    }
}
