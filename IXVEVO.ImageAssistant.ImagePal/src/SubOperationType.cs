namespace IXVEVO.ImageAssistant.ImagePal
{
    /// <summary>
    /// The step of a run that the last operation status reports on.
    /// </summary>
    public enum SubOperationType
    {
        Unknown,
        Initialize,
        DownloadReferenceFile,
        EndAnalyze,
        DownloadSoftpaq,
        ExtractSoftpaq,
        InstallSoftpaq,
        ForceInstall,
        VerifySoftpaq,
    }
}
