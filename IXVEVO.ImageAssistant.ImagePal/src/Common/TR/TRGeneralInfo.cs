using System;
using System.Data;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// The header of a configuration (/ImagePal): its format version and whether it is the
    /// vendor's reference configuration.
    /// </summary>
    public class TRGeneralInfo
    {
        private const string COL_VERSION = "Version";
        private const string COL_HP_REFERENCE = "HPReference";
        private const string HP_REFERENCE_YES = "Yes";

        /// <summary>
        /// Reads the first row of the header view. A missing version leaves 0, which callers
        /// reject.
        /// </summary>
        public TRGeneralInfo(DataView dv, TRConfiguration.Source source)
        {
            if (dv == null || dv.Count == 0)
            {
                return;
            }

            if (dv.Table.Columns.Contains(COL_VERSION) && int.TryParse(dv[0][COL_VERSION].ToString(), out int version))
            {
                XmlVersion = version;
            }
            // A configuration downloaded from the vendor is its reference, and so is a saved copy
            // of one (marked HPReference=Yes).
            FromHP = source == TRConfiguration.Source.HPDotCom ||
                     (dv.Table.Columns.Contains(COL_HP_REFERENCE) &&
                      string.Equals(dv[0][COL_HP_REFERENCE].ToString(), HP_REFERENCE_YES, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The format version of the configuration file (the Version element).
        /// </summary>
        public int XmlVersion { get; private set; }

        /// <summary>
        /// Whether the configuration is the vendor's reference; recommendations are only made
        /// against such a reference.
        /// </summary>
        public bool FromHP { get; private set; }
    }
}
