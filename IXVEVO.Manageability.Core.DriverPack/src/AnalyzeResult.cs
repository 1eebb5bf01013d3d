using System;
using System.IO;

using IXVEVO.Common.Utilities;
using IXVEVO.Manageability.Core.Cva;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Core.DriverPack
{
    /// <summary>
    /// Base analyze result class
    /// </summary>
    public class AnalyzeResult
    {
        /// <summary>
        /// Gets the Cva path
        /// </summary>
        public string CvaPath { get; }

        /// <summary>
        /// Gets the SoftPaq exe path
        /// </summary>
        public string ExePath { get; private set; }

        /// <summary>
        /// Gets or sets the SoftPaq extracted content path
        /// </summary>
        public string ContentPath { get; set; }

        /// <summary>
        /// Gets the target os
        /// </summary>
        public string TargetOs { get; }

        /// <summary>
        /// Gets the inf paths that belong the SoftPaq
        /// </summary>
        public string[] InfPaths { get; set; }

        /// <summary>
        /// Gets or sets the analysis status
        /// </summary>
        public AnalyzeStatus Status { get; set; }

        /// <summary>
        /// Gets the status description
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// Gets a flag to specify if current CVA belongs to a SoftPaq
        /// </summary>
        public bool IsSoftPaq { get; set; }

        /// <summary>
        /// Gets the CVA file entity
        /// </summary>
        public CvaEntity Cva { get; set; }

        protected ILogger Logger = NullLogger.Instance;

        public AnalyzeResult(string cvaFileSpec, string targetOs, ILogger logger = null)
        {
            Logger = logger ?? NullLogger.Instance;
            CvaPath = cvaFileSpec;
            Status = AnalyzeStatus.NotAnalyzedYet;
            StatusDescription = "Not Analyzed Yet";
            TargetOs = targetOs;
        }

        public string GetCvaFileName()
        {
            return new FileInfo(CvaPath).Name;
        }

        public void Analyze()
        {
            Cva = CvaParser.Parse(File.ReadAllLines(CvaPath), Logger);
            if (Cva == null)
            {
                Status = AnalyzeStatus.CvaParseError;
                StatusDescription = $"Failed to parse the cva file {CvaPath}";
                return;
            }

            // A package counts as a SoftPaq only when it has a Softpaq section with a non-empty
            // number. Other packages skip the exe existence check.
            IsSoftPaq = Cva.Softpaq != null && Cva.Softpaq.SoftpaqNumber.Length > 0;

            if (IsSoftPaq)
            {
                ExePath = Path.ChangeExtension(CvaPath, ".exe");
                if (!File.Exists(ExePath))
                {
                    Status = AnalyzeStatus.SoftPaqExePathNotExist;
                    StatusDescription = $"SoftPaq Exe path {ExePath} does not exist";
                    return;
                }
            }

            // Only a SoftPaq has an exe to check. On a mismatch StatusDescription keeps the text
            // set inside IsSha256Match.
            if (IsSoftPaq && !IsSha256Match())
            {
                Status = AnalyzeStatus.SoftPaqSha256NotMatch;
                return;
            }

            // The compliance check comes after the hash check, so a payload that is not compliant
            // but has a bad hash reports the hash error.
            if (!Cva.Private.IsDpbCompliant())
            {
                Status = AnalyzeStatus.NotApplicable;
                StatusDescription = "Not a driver pack builder compliant payload.";
                return;
            }

            // VerifyInfPaths sets Status and StatusDescription itself when it fails.
            if (!VerifyInfPaths()) return;

            Status = AnalyzeStatus.Ok;
            StatusDescription = Enum.GetName(typeof(AnalyzeStatus), Status);
        }

        public bool VerifyInfPaths()
        {
            // A missing section fails as an empty one does.
            if (Cva?.DevicesInfPath?.IsEmpty ?? true)
            {
                Status = AnalyzeStatus.InvalidInfPathSectionError;
                StatusDescription = $"Empty DEVICES_INFPATH section for {Cva?.Softpaq?.SoftpaqNumber}!";
                return false;
            }

            // Only paths for TargetOs are kept. A section that has entries, but none for this OS,
            // fails the same way as an empty one.
            InfPaths = Cva.DevicesInfPath.GetInfPathList(TargetOs);
            if (InfPaths == null || InfPaths.Length == 0)
            {
                Status = AnalyzeStatus.InvalidInfPathSectionError;
                StatusDescription = $"No INF path has been specified for {TargetOs}";
                return false;
            }

            return true;
        }

        public bool IsSha256Match()
        {
            // The hash is computed before the CVA hash is checked for null, so the file is read
            // even when no comparison follows.
            var actualExeHash = CryptographyHelper.GetSHA256Hash(ExePath);

            if (string.IsNullOrEmpty(Cva?.Softpaq?.SoftPaqSHA256))
            {
                StatusDescription = "CVA or CVA SoftPaq or CVA SoftPaq SHA256 is null";
                return false;
            }

            var expectedExeHash = Cva.Softpaq.SoftPaqSHA256;
            // The comparison ignores case, so a hex digest in upper or lower case matches.
            if (string.Compare(actualExeHash, expectedExeHash, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                StatusDescription = $"CVA hash [{expectedExeHash}] and actual SoftPaq hash [{actualExeHash}] do not match.";
                return false;
            }

            return true;
        }

        public string GetId()
        {
            if (Cva is null) return string.Empty;
            // The id is lower-cased so that numbers differing only in case give the same id.
            if (IsSoftPaq) return Cva.Softpaq.SoftpaqNumber.ToLower();
            return string.Empty;
        }
    }
}
