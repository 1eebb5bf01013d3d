using System;
using System.Linq;
using System.Management;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Helper for BIOS Update Credential Policy (WMI) and Tailored Reference Image 'BIOS Update Credential Policy'.
    /// Policy determines whether BIOS update requires setup password.
    /// </summary>
    public static class BiosCredentialPolicyHelper
    {
        public enum BiosUpdateCredentialPolicy
        {
            NotPresent = 0,
            NeverRequireCredentials = 1,
            RequireCredentialsOnDowngradeOnly = 2,
            AlwaysRequireCredentials = 3
        }

        /// <summary>
        /// Setting name matched against both WMI enumeration names and reference image setting
        /// names.
        /// </summary>
        private const string WMI_BIOS_UPDATE_CREDENTIAL_POLICY = "BIOS Update Credential Policy";

        /// <summary>
        /// Determines if credentials should be required based on the policy and password status.
        /// </summary>
        /// <param name="policy">The BIOS Update Credential Policy</param>
        /// <param name="isBiosSetupPasswordSet">Whether the BIOS setup password is set</param>
        /// <returns>True if credentials should be required for BIOS update</returns>
        public static bool ShouldRequireBiosCredentials(BiosUpdateCredentialPolicy policy, bool isBiosSetupPasswordSet)
        {
            switch (policy)
            {
                case BiosUpdateCredentialPolicy.NeverRequireCredentials:
                    Logger.Default.Verbose($"Bios Credentials: policy is {policy}, credentials not required");
                    return false;

                // Downgrade-only policy returns false here, the same as Never, because this method
                // does not know update direction.
                case BiosUpdateCredentialPolicy.RequireCredentialsOnDowngradeOnly:
                    Logger.Default.Verbose($"Bios Credentials: policy is {policy}, credentials not required");
                    return false;

                // Even under Always, no credentials are requested when no setup password exists,
                // since there is nothing to supply.
                case BiosUpdateCredentialPolicy.AlwaysRequireCredentials:
                    Logger.Default.Verbose($"Bios Credentials: AlwaysRequireCredentials, isBiosSetupPasswordSet={isBiosSetupPasswordSet}");
                    return isBiosSetupPasswordSet;

                // Unknown enum values also land here and follow the legacy rule: require
                // credentials only when a setup password is set.
                case BiosUpdateCredentialPolicy.NotPresent:
                default:
                    Logger.Default.Verbose($"Bios Credentials: policy not present, using legacy behavior, isBiosSetupPasswordSet={isBiosSetupPasswordSet}");
                    return isBiosSetupPasswordSet;
            }
        }

        /// <summary>
        /// Reads the BIOS Update Credential Policy from WMI (HP_BIOSEnumeration).
        /// </summary>
        /// <returns>The policy value, or NotPresent if not found</returns>
        public static BiosUpdateCredentialPolicy GetPolicyFromWmi()
        {
            Logger.Default.Verbose($"GetBiosUpdateCredentialPolicy (WMI)");
            try
            {
                var scope = new ManagementScope(@"\\.\root\IXVEVO\InstrumentedBIOS");
                var query = new ObjectQuery("SELECT * FROM HP_BIOSEnumeration");
                var searcher = new ManagementObjectSearcher(scope, query);

                // Per-object errors are logged and skipped so one bad instance does not stop the
                // search for the policy setting.
                foreach (ManagementObject managementObject in searcher.Get())
                {
                    try
                    {
                        var name = managementObject["Name"] as string;
                        if (name != null && name.Equals(WMI_BIOS_UPDATE_CREDENTIAL_POLICY, StringComparison.OrdinalIgnoreCase))
                        {
                            var currentValue = managementObject["CurrentValue"] as string;
                            Logger.Default.Verbose("BIOS Update Credential Policy CurrentValue: " + currentValue);
                            // A matching setting with a null CurrentValue is passed over and the
                            // loop keeps looking.
                            if (currentValue != null)
                            {
                                return ParsePolicyValue(currentValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Default.Verbose("GetBiosUpdateCredentialPolicy: error reading WMI object: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.Verbose("GetBiosUpdateCredentialPolicy exception: " + ex.Message);
            }

            Logger.Default.Verbose($"--- BIOS Update Credential Policy not found, using legacy behavior");
            return BiosUpdateCredentialPolicy.NotPresent;
        }

        /// <summary>
        /// Reads the BIOS Update Credential Policy from a reference image (BiosSettings).
        /// </summary>
        /// <param name="ri">The reference image to read from</param>
        /// <returns>The policy value, or NotPresent if not found</returns>
        public static BiosUpdateCredentialPolicy GetPolicyFromReferenceImage(ReferenceImage ri)
        {
            // Missing image, missing settings list or no matching setting all yield NotPresent;
            // the name match ignores case.
            var policyValue = ri?.BiosSettings?.FirstOrDefault(s => s.Name.Equals(WMI_BIOS_UPDATE_CREDENTIAL_POLICY, StringComparison.OrdinalIgnoreCase))?.Value;
            if (policyValue == null)
            {
                Logger.Default.Verbose($"--- BIOS Update Credential Policy not found in reference file");
                return BiosUpdateCredentialPolicy.NotPresent;
            }

            Logger.Default.Verbose("BIOS Update Credential Policy from reference file: " + policyValue);
            return ParsePolicyValue(policyValue);
        }

        /// <summary>
        /// Parses a policy value string to enum.
        /// </summary>
        public static BiosUpdateCredentialPolicy ParsePolicyValue(string value)
        {
            if (value != null)
            {
                // Order matters: "Never" is tested before "Downgrade" and "Always", so a value
                // containing more than one keyword resolves to the earliest check.
                if (value.IndexOf("Never", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return BiosUpdateCredentialPolicy.NeverRequireCredentials;
                }
                if (value.IndexOf("Downgrade", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return BiosUpdateCredentialPolicy.RequireCredentialsOnDowngradeOnly;
                }
                if (value.IndexOf("Always", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return BiosUpdateCredentialPolicy.AlwaysRequireCredentials;
                }
            }
            // Null or unrecognized text falls back to NotPresent, which callers treat as legacy
            // behavior.
            return BiosUpdateCredentialPolicy.NotPresent;
        }
    }
}
