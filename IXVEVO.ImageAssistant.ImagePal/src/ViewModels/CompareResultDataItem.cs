namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// One compared item as a results table holds it: the table's columns are named after these
    /// properties.
    /// </summary>
    public class CompareResultDataItem
    {
        public CompareResultType CompareResultType { get; set; }

        public RecommendationType Recommendation { get; set; }
    }
}
