using IXVEVO.ImageAssistant.ImagePal.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// Represents detailed information about a file associated with a SoftPaq installation.
    /// Tracks the file's metadata and installation status.
    /// </summary>
    public class DetailFileInfo
    {
        /// <summary>
        /// Gets the unique identifier of the SoftPaq (Software Package) this file belongs to.
        /// </summary>
        public string SoftPaqId { get; }

        /// <summary>
        /// Gets the category or type of the SoftPaq (e.g., BIOS, Driver, Firmware).
        /// </summary>
        public string SoftPaqCategory { get; }

        /// <summary>
        /// Gets the name of the file, including its extension.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Gets the directory where the file is located or expected to be located.
        /// </summary>
        public string Directory { get; }

        /// <summary>
        /// Gets the expected version of the file as defined by the recommendation.
        /// </summary>
        public string ExpectedVersion { get; }

        /// <summary>
        /// Gets the operating system identifier this file version applies to.
        /// </summary>
        public string OS { get; }

        /// <summary>
        /// Gets or sets the currently installed version of the file.
        /// Empty string indicates the version has not been determined or the file is not installed.
        /// </summary>
        public string InstalledVersion { get; set; }

        /// <summary>
        /// Gets or sets whether the file physically exists on the disk.
        /// True if the file was found during scanning; false if it doesn't exist.
        /// </summary>
        public bool Exists { get; set; }

        /// <summary>
        /// Gets or sets whether the installed version is older than the expected version.
        /// True if an update is available and recommended.
        /// </summary>
        public bool IsOutdated { get; set; }

        /// <summary>
        /// Creates a new DetailFileInfo instance.
        /// Null arguments are stored as empty strings.
        /// </summary>
        /// <param name="softPaqId">Unique identifier of the SoftPaq package.</param>
        /// <param name="softPaqCategory">Category/type of the SoftPaq (e.g., BIOS, Driver, Firmware).</param>
        /// <param name="fileName">Name of the file with extension.</param>
        /// <param name="directory">Full path to the directory containing the file.</param>
        /// <param name="expectedVersion">Expected version from the recommendation.</param>
        /// <param name="os">Operating system identifier this version applies to.</param>
        public DetailFileInfo(string softPaqId, string softPaqCategory, string fileName, string directory, string expectedVersion, string os)
        {
            // Nulls become empty strings so that lookups, path building and keys never see null.
            SoftPaqId = softPaqId ?? string.Empty;
            SoftPaqCategory = softPaqCategory ?? string.Empty;
            FileName = fileName ?? string.Empty;
            Directory = directory ?? string.Empty;
            ExpectedVersion = expectedVersion ?? string.Empty;
            OS = os ?? string.Empty;
            // A new entry starts as not found, not outdated and with an unknown installed version
            // until a scan fills them in.
            InstalledVersion = string.Empty;
            Exists = false;
            IsOutdated = false;
        }

        /// <summary>
        /// Gets the full path to the file by combining Directory and FileName.
        /// Returns just FileName if Directory is empty or null.
        /// </summary>
        public string FullPath
        {
            // Path.Combine keeps FileName alone if it is already rooted, so FullPath can ignore
            // Directory in that case.
            get
            {
                if (!string.IsNullOrEmpty(Directory))
                {
                    return Path.Combine(Directory, FileName);
                }
                return FileName;
            }
        }
    }

    /// <summary>
    /// Collection of DetailFileInfo entries.
    /// Organized such that SoftPaq Id is the primary key and one SoftPaq Id can have 
    /// multiple files within it (DetailFileInfo entries).
    /// </summary>
    public class DetailFileInformationCollection
    {
        /// <summary>
        /// Internal storage organized by SoftPaq Id with a list of all related DetailFileInfo entries.
        /// </summary>
        private readonly Dictionary<string, List<DetailFileInfo>> _bySoftPaqId =
            new Dictionary<string, List<DetailFileInfo>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the operating system version this collection was checked against.
        /// </summary>
        public string TargetOSVersion { get; }

        /// <summary>
        /// Gets the total count of unique SoftPaq Ids in the collection.
        /// </summary>
        public int SoftPaqCount => _bySoftPaqId.Count;

        /// <summary>
        /// Gets the total count of all DetailFileInfo entries in the collection.
        /// </summary>
        public int FileCount => _bySoftPaqId.Values.Sum(list => list.Count);

        /// <summary>
        /// Gets a value indicating whether this collection represents actual check results.
        /// </summary>
        public bool HasCheckResults { get; private set; }

        /// <summary>
        /// Creates a new empty DetailFileInformationCollection.
        /// </summary>
        /// <param name="targetOSVersion">The operating system version that this collection used for checking.</param>
        public DetailFileInformationCollection(string targetOSVersion)
        {
            TargetOSVersion = targetOSVersion ?? string.Empty;
        }

        /// <summary>
        /// Adds a DetailFileInfo entry to the collection.
        /// Organizes each entry into the appropriate SoftPaq group.
        /// </summary>
        /// <param name="fileInfo">The DetailFileInfo entry to add.</param>
        public void Add(DetailFileInfo fileInfo)
        {
            if (fileInfo == null)
                return;

            // Keys compare case-insensitively, so "sp1" and "SP1" share one list; an entry with an
            // empty Id is grouped under the empty key.
            if (!_bySoftPaqId.TryGetValue(fileInfo.SoftPaqId, out var fileList))
            {
                fileList = new List<DetailFileInfo>();
                _bySoftPaqId[fileInfo.SoftPaqId] = fileList;
            }

            // Duplicates are not checked; adding the same file twice stores it twice and FileCount
            // counts both.
            fileList.Add(fileInfo);
        }

        /// <summary>
        /// Gets all DetailFileInfo entries for a specific SoftPaq Id.
        /// </summary>
        /// <param name="softPaqId">The SoftPaq Id to search for (case-insensitive).</param>
        /// <returns>List of DetailFileInfo entries for this SoftPaq, or empty list if not found.</returns>
        public List<DetailFileInfo> GetBySoftPaqId(string softPaqId)
        {
            // The returned list is the stored one, so changes to it change the collection; the
            // empty list for a miss is a fresh, unattached list.
            if (softPaqId != null && _bySoftPaqId.TryGetValue(softPaqId, out var fileList))
            {
                return fileList;
            }
            return new List<DetailFileInfo>();
        }

        /// <summary>
        /// Gets all SoftPaq Ids stored in this collection.
        /// </summary>
        /// <returns>Collection of unique SoftPaq Ids currently in this collection.</returns>
        public IEnumerable<string> GetSoftPaqIds()
        {
            // This is a live view of the keys; adding entries while enumerating it throws.
            return _bySoftPaqId.Keys;
        }

        /// <summary>
        /// Checks if the collection contains entries for a specific SoftPaq Id.
        /// </summary>
        /// <param name="softPaqId">The SoftPaq Id to check (case-insensitive).</param>
        /// <returns>True if this SoftPaq Id exists in the collection.</returns>
        public bool ContainsSoftPaq(string softPaqId)
        {
            // A null Id returns false instead of throwing, which ContainsKey would do.
            return softPaqId != null && _bySoftPaqId.ContainsKey(softPaqId);
        }

        /// <summary>
        /// Marks this collection as representing actual check results.
        /// </summary>
        public void MarkCheckResultsComplete()
        {
            HasCheckResults = true;
        }

        /// <summary>
        /// Clears all entries from the collection.
        /// </summary>
        public void Clear()
        {
            // Clearing also resets HasCheckResults, so a reused collection must be marked complete
            // again after a new check.
            _bySoftPaqId.Clear();
            HasCheckResults = false;
        }
    }
}
