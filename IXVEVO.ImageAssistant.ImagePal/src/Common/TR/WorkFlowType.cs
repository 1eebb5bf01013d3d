namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// The workflow a run or a screen belongs to. Unknown is what an /Operation value that names
    /// no workflow parses to.
    /// </summary>
    public enum WorkFlowType
    {
        None,
        AnalyzeImage,
        DownloadSoftpaqs,
        DriverPack,
        OSMigration,
        Unknown,
    }
}
