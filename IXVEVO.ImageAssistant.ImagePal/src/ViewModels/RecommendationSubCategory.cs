namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Driver subcategories a run can be limited to (/SubCategory:). None is the only value that
    /// cannot be selected.
    /// </summary>
    public enum RecommendationSubCategory
    {
        None,
        Audio,
        Chipset,
        Controller,
        Enabling,
        Graphics,
        InputDevices,
        Network,
        Storage,
    }
}
