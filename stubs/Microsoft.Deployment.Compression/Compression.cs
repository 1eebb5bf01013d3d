// Stand-in for the cabinet compression library (Microsoft.Deployment.Compression), which packs and
// unpacks CAB files through Windows' cabinet.dll and is served by no registry here. Only the
// members the parts call; the work is handed on to Debian's gcab.
using System;

namespace Microsoft.Deployment.Compression
{
    public enum CompressionLevel
    {
        None,
        Normal,
        Max
    }

    public enum ArchiveProgressType
    {
        StartFile,
        PartialFile,
        FinishFile,
        StartArchive,
        PartialArchive,
        FinishArchive
    }

    public class ArchiveProgressEventArgs : EventArgs
    {
        public ArchiveProgressType ProgressType { get; internal set; }
        public string CurrentFileName { get; internal set; }
        public int CurrentFileNumber { get; internal set; }
        public long CurrentFileBytesProcessed { get; internal set; }
        public long CurrentFileTotalBytes { get; internal set; }
        public long CurrentArchiveBytesProcessed { get; internal set; }
        public long CurrentArchiveTotalBytes { get; internal set; }
    }
}
