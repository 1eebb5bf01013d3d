/*
 * Holds the private section's flags, which CvaParser copies in by key name, and reads two of them
 * as booleans.
 */
using System;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class Private
{
    public string Private_SSMCompliant { get; set; }
    public string DPB_Compliant { get; set; }
    public string MS_Store_App { get; set; }
    public string DriverType { get; set; }

    public bool IsSsmCompliant()
    {
        if (Private_SSMCompliant == null)
        {
            return false;
        }

        // True only for exactly 1; null, empty, padded or any other text is false.
        return string.Compare(Private_SSMCompliant, "1", StringComparison.OrdinalIgnoreCase) == 0;
    }

    public bool IsDpbCompliant()
    {
        if (DPB_Compliant == null)
        {
            return false;
        }

        return string.Compare(DPB_Compliant, "1", StringComparison.OrdinalIgnoreCase) == 0;
    }
}
