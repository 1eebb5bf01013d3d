/*
 * Outcomes of analyzing one SoftPaq; the manifest and path list include only results marked Ok.
 */
namespace IXVEVO.Manageability.Core.DriverPack
{
    public enum AnalyzeStatus
    {
        NotAnalyzedYet,
        Ok,
        NotApplicable,
        CvaParseError,
        InvalidInfPathSectionError,
        SoftPaqExePathNotExist,
        SoftPaqExtractFailure,
        SoftPaqSha256NotMatch
    }
}
