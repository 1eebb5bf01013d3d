/*
 * Combines overall comparison levels using the enum's order: Warning raises any lower level to
 * Warning and keeps a higher one, Error always gives Error, and Update picks between them by
 * isCritical.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public static class CompareOverallResultTypeMethods
    {
        public static CompareResultOverallType Error(this CompareResultOverallType crt)
        {
            return CompareResultOverallType.Error;
        }

        public static CompareResultOverallType Warning(this CompareResultOverallType crt)
        {
            return crt < CompareResultOverallType.Warning ? CompareResultOverallType.Warning : crt;
            
        }

        public static CompareResultOverallType Update(this CompareResultOverallType crt, bool isCritical)
        {
            return isCritical ? crt.Error() : crt.Warning();

        }
    }
}
