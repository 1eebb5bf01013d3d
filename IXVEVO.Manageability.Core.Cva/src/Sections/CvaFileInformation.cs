/*
 * Filled by CvaParser, which copies keys CvaTimeStamp and CvaSyntaxVersion into these strings.
 */
namespace IXVEVO.Manageability.Core.Cva.Sections;

public class CvaFileInformation
{
    public string CvaTimeStamp { get; set; }

    public string CvaSyntaxVersion { get; set; }
}
