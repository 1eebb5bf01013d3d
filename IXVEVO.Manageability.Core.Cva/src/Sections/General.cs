/*
 * Holds the general section's values, which CvaParser copies in by matching keys to these property
 * names, and classifies the package by its Category text.
 */
using System;
using System.Text.RegularExpressions;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class General
{
    // Check if the category is firmware
    public bool IsFirmware()
    {
        if (Category == null)
        {
            return false;
        }
        else
        {
            // All whitespace is removed before an ordinal case-insensitive comparison, e.g.
            // 'Device - Firmware' becomes Device-Firmware and matches.
            string category = Regex.Replace(Category, @"\s+", string.Empty);
            return string.Compare(category, "firmware", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(category, "device-firmware", StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    public bool IsDriverPack()
    {
        if (Category == null)
        {
            return false;
        }
        else
        {
            string category = Regex.Replace(Category, @"\s+", string.Empty);
            // Same whitespace removal and null handling as IsFirmware, but matches only driverpack
            // or manageability-driverpack.
            return string.Compare(category, "manageability-driverpack", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(category, "driverpack", StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    public string PN { get; set; }

    public string Version { get; set; }

    public string Revision { get; set; }

    public string Pass { get; set; }

    public string Type { get; set; }

    public string Category { get; set; }

    public string TargetPartition { get; set; }

    public string SystemMustBeRebooted { get; set; }

    public string VendorName { get; set; }

    public string VendorVersion { get; set; }
}
