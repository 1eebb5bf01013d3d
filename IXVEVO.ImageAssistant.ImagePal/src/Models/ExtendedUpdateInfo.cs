using System;
using System.Collections.Generic;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// An update requested for download, with the products, systems and operating systems it is
    /// requested for. Id is the update's address, in lower case, as the recommendations give it.
    /// </summary>
    public class ExtendedUpdateInfo
    {
        public string Id { get; set; }

        /// <summary>
        /// "true" when the update may go into a driver pack.
        /// </summary>
        public string DPBCompliant { get; set; } = string.Empty;

        public bool IsDownloaded { get; set; }

        public List<OSInfo> SupportedOSList { get; set; } = new List<OSInfo>();

        public List<string> SupportedProducts { get; set; } = new List<string>();

        public List<string> SupportedSystemIds { get; set; } = new List<string>();
    }

    /// <summary>
    /// Updates with the same id, in any case, are the same.
    /// </summary>
    public class ExtendedUpdateInfoComparer : IEqualityComparer<ExtendedUpdateInfo>
    {
        public bool Equals(ExtendedUpdateInfo x, ExtendedUpdateInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return string.Equals(x.Id, y.Id, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(ExtendedUpdateInfo obj)
        {
            return (obj.Id ?? string.Empty).ToLowerInvariant().GetHashCode();
        }
    }
}
