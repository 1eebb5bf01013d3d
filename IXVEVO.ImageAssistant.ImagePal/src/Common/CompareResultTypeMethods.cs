/*
 * Helpers over comparison results: predicates that tell which CompareResultType values count as
 * present in the target, the base, or in the target with a matching base, a reader for the result
 * type stored in a DataRow, and a mapping from result type to recommendation type.
 */
using System;
using System.Data;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public static class CompareResultTypeMethods
    {
        public static bool InTarget(this CompareResultType crt)
        {
            // True for the kinds where the item exists on both sides, plus OnlyInTarget; InBase
            // mirrors this with OnlyInBase.
            return crt == CompareResultType.BothDiff || crt == CompareResultType.BothSame || 
                crt == CompareResultType.OutOfDate || crt == CompareResultType.Warning || 
                crt == CompareResultType.OnlyInTarget;
        }

        public static bool InBase(this CompareResultType crt)
        {
            return crt == CompareResultType.BothDiff || crt == CompareResultType.BothSame || 
                crt == CompareResultType.OutOfDate || crt == CompareResultType.Warning || 
                crt == CompareResultType.OnlyInBase;
        }

        public static bool InTargetWithMatchingBase(this CompareResultType crt, bool includeFromKnowledgeBase = true)
        {
            // Unlike InTarget, Warning is excluded and YellowBang counts; FromKnowledgeBase counts
            // only when includeFromKnowledgeBase is true, which is the default.
            return crt == CompareResultType.BothDiff || crt == CompareResultType.BothSame || 
                crt == CompareResultType.OutOfDate || crt == CompareResultType.YellowBang || 
                (includeFromKnowledgeBase && crt == CompareResultType.FromKnowledgeBase);
        }

        public static CompareResultType CompareResult(this DataRow dataContext)
        {
            // The row must have a CompareResultType column holding this enum; a missing column or
            // DBNull makes the indexer or the cast throw.
            return (CompareResultType)dataContext["CompareResultType"];
        }

        public static bool IsCompareResultAny(this DataRow dataContext, params CompareResultType[] crts)
        {
            CompareResultType crt = dataContext.CompareResult();

            // With no values passed the array is empty and the result is false.
            return Array.Exists(crts, r => crt == r);
        }

        public static RecommendationType ToRecommendationType(this CompareResultType crt)
        {
            var type = RecommendationType.None;
            // Only four result types map to a recommendation; every other value, such as BothDiff,
            // stays None.
            switch (crt)
            {
                case CompareResultType.BothSame:
                    type = RecommendationType.Informational;
                    break;
                case CompareResultType.OutOfDate:
                    type = RecommendationType.UpdateRecommended;
                    break;
                case CompareResultType.GrayBang:
                    type = RecommendationType.AddRecommended;
                    break;
                    case CompareResultType.YellowBang:
                    type = RecommendationType.AddCritical;
                    break;

            }
            return type;
        }
    }
}
