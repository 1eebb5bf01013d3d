using System.Xml.Serialization;

namespace IXVEVO.Manageability.Core.Cva.Sections
{
    /// <summary>
    /// One row of an installer return-code table; ReturnCode is matched against an installer's exit
    /// code to look up its meaning.
    /// </summary>
    public class ReturnCodeKeyInfo
    {
        /// <summary>
        ///     The Return Code key
        /// </summary>
        public int ReturnCode { get; set; }

        /// <summary>
        ///     The Return Code key result
        /// </summary>
        public ReturnCodeResultType InstallationResult { get; set; }

        /// <summary>
        /// Whether this exit code means a reboot is needed.
        /// </summary>
        public bool RebootRequirement { get; set; }

        /// <summary>
        ///     The Return Code key result description
        /// </summary>
        public string ReturnCodeDescription { get; set; }
    }
}
