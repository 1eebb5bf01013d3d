using System;
using System.Collections.Generic;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// Operating systems are the same when their platform list ids are; they sort by name.
    /// </summary>
    public class OSInfoComparer : IComparer<OSInfo>, IEqualityComparer<OSInfo>
    {
        public int Compare(OSInfo x, OSInfo y)
        {
            return string.Compare(x?.Name, y?.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public bool Equals(OSInfo x, OSInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return string.Equals(x.SupportedOSID, y.SupportedOSID, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(OSInfo obj)
        {
            return (obj.SupportedOSID ?? string.Empty).ToUpperInvariant().GetHashCode();
        }
    }
}
