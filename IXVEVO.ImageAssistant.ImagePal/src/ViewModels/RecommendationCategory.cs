namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Categories of recommendations a run can be limited to (/Category:). None is the only value
    /// that cannot be selected.
    /// </summary>
    public enum RecommendationCategory
    {
        None,
        BIOS,
        BIOSSettings,
        Drivers,
        Extension,
        Firmware,
        Software,
        QFEs,
        Accessories,
        DPBDrivers,
        DriverPack,
    }
}
