namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Values of the compare result column for rows that are not the result of a comparison but a
    /// document the vendor has for the platform (advisories). They follow the CompareResultType
    /// values so the two never meet.
    /// </summary>
    public static class CompareResultCategory
    {
        public const int HAVE_CDS_ADV = 100;
        public const int HAVE_CDS_PCN = 101;
        public const int HAVE_CDS_BULLETIN = 102;
    }
}
