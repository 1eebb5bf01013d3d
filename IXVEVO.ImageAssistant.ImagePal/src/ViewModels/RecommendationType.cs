namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// What is recommended for a compared item. The values are stored as int in the result
    /// tables; RecommendationTypeMethods classifies them.
    /// </summary>
    public enum RecommendationType
    {
        None,
        Informational,
        AddRecommended,
        AddCritical,
        UpdateRecommended,
        UpdateCritical,
        RemoveRecommended,
        RemoveCritical,
        /// <summary>
        /// A setting that is still to be set as the reference has it.
        /// </summary>
        still_set_at_reference,
        /// <summary>
        /// A setting row before any recommendation is made for it.
        /// </summary>
        Init,

        // Other names the comparisons use for the same recommendations.
        AddCriticalRecommended = AddCritical,
        OutOfDateCriticalRecommended = UpdateCritical,
        Yellow = UpdateRecommended,
        Red = UpdateCritical,
    }
}
