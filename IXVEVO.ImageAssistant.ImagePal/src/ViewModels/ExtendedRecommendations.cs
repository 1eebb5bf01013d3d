/*
 * Bundles one machine's product name, system ID and OS name with its Recommendations and TR-typed
 * result objects as public fields, with no logic of its own.
 */
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
namespace IXVEVO.ImageAssistant.ImagePal.ViewModels {
    /// <summary>
    /// No field is set or checked here; callers fill each one directly.
    /// </summary>
    public class ExtendedRecommendations {
        public string ProductName;
        public string SystemID;
        public string OSName;
        public Recommendations Recommendations;
        public TRKey TRKey;
        public TRAdvisory TRAdvisory;
        public TRBIOSSettings TRBIOSSettings;
        public TRCertificates TRCertificates;
        public TRDevices TRDevices;
        public TRFirmware TRFirmware;
        public TRQFEs TRQFEs;
        public TRSecurityCenter TRSecurityCenter;
        public TRSoftwareInstalled TRSoftwareInstalled;
        public TRSystemInfo TRSystemInfo;
    }
}
