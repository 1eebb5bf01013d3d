/*
 * Holds one installer return code with its result type, reboot requirement and description.
 */
namespace IXVEVO.Manageability.Core.Cva.Sections;

public class ReturnCodeInfo
{
    public int ReturnCode { get; set; }
    public ReturnCodeResultType InstallationReturnCodeResultType { get; set; }
    public bool RebootRequirement { get; set; }
    public string ReturnCodeDescription { get; set; }
}
