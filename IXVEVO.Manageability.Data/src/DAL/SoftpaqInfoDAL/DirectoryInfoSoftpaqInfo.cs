using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SpInfoModels;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Data.DAL.SoftpaqInfoDAL;

/// <summary>
/// Retrieves Softpaq Information from files.
/// </summary>
/// <seealso cref="ISoftpaqInfoApi" />
internal sealed class DirectoryInfoSoftpaqInfo : ISoftpaqInfoApi
{
    /// <summary>
    /// Every record is cached under this prefix in the process-wide default cache, which the
    /// predicate search scans by prefix.
    /// </summary>
    private const string CACHE_PREFIX = "SPINFO-";
    /// <summary>
    /// Records are stored in files of 500 ids each; the file name gives the first and last id of
    /// its block.
    /// </summary>
    private const int BLOCK_SIZE = 500;
    private const string SOFTPAQ_INFO_WILD_CARD = "Spinfo*.xml";
    private const double CACHE_TIMEOUT_VALUE = 15.0;
    private readonly DirectoryInfo _directory;
    private readonly IEnumerable<FileInfo> _files;
    private readonly ILogger _logger;
    private readonly string _spInfoFileNameFormat = "Spinfo-{0}-{1}.xml";

    /// <summary>
    /// Initializes a new instance of the <see cref="DirectoryInfoSoftpaqInfo"/> class.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="logger">The logger.</param>
    public DirectoryInfoSoftpaqInfo(DirectoryInfo directory, ILogger? logger = null)
    {
        _logger = logger ?? NullLogger.Instance;
        _directory = directory;
        // The sequence is lazy, so the directory is read again each time it is enumerated and sees
        // files added later.
        _files = _directory.EnumerateFiles(SOFTPAQ_INFO_WILD_CARD);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DirectoryInfoSoftpaqInfo"/> class.
    /// </summary>
    /// <param name="files">The files.</param>
    /// <param name="logger">The logger.</param>
    public DirectoryInfoSoftpaqInfo(IEnumerable<FileInfo> files, ILogger? logger = null)
    {
        _logger = logger ?? NullLogger.Instance;
        _files = files;
        // Save writes a block file into the folder of the listed files.
        _directory = files.FirstOrDefault()?.Directory;
    }

    /// <summary>
    /// Gets the softpaq information for the given softpaq id.
    /// </summary>
    /// <param name="softpaqId">The softpaq identifier.</param>
    /// <returns>SoftpaqInfo.</returns>
    public SoftpaqInfo? GetSoftpaqInfo(string softpaqId)
    {
        // Upper-casing first lets a "sp" prefix in any case be removed, so "sp12345" and "12345"
        // share one cache key.
        softpaqId = softpaqId.ToUpper().ReplaceByEmpty("SP");
        return RetrieveSoftpaqInfo(softpaqId);
    }

    /// <summary>
    /// Gets the softpaq information for the given softpaq id.
    /// </summary>
    /// <param name="softpaqId">The softpaq identifier.</param>
    /// <returns>SoftpaqInfo.</returns>
    public SoftpaqInfo? GetSoftpaqInfo(int softpaqId)
    {
        return RetrieveSoftpaqInfo(softpaqId);
    }

    /// <summary>
    /// Gets the softpaq information for the given softpaq ids.
    /// </summary>
    /// <param name="softpaqIds">The softpaq ids.</param>
    /// <returns>IEnumerable&lt;SoftpaqInfo&gt;.</returns>
    public IEnumerable<SoftpaqInfo?> GetSoftpaqInfos(IEnumerable<string> softpaqIds)
    {
        return softpaqIds.Select(RetrieveSoftpaqInfo);
    }

    /// <summary>
    /// Gets the softpaq information for the given softpaq ids.
    /// </summary>
    /// <param name="softpaqIds">The softpaq ids.</param>
    /// <returns>IEnumerable&lt;SoftpaqInfo&gt;.</returns>
    public IEnumerable<SoftpaqInfo?> GetSoftpaqInfos(IEnumerable<int> softpaqIds)
    {
        return softpaqIds.Select(RetrieveSoftpaqInfo);
    }

    /// <summary>
    /// Gets the softpaq information for the given softpaq ids.
    /// </summary>
    /// <param name="predicate">The predicate.</param>
    /// <returns>IEnumerable&lt;SoftpaqInfo&gt;.</returns>
    public IEnumerable<SoftpaqInfo?> GetSoftpaqInfos(Func<SoftpaqInfo, bool> predicate)
    {
        // Filled with the cached matches, so the Contains check below skips file records already
        // yielded.
        List<SoftpaqInfo> selectedItems = new();
        MemoryCache cache = MemoryCache.Default;
        // Cached matches are yielded first; the same records are not yielded again from the files
        // below.
        foreach (KeyValuePair<string, object?> kv in cache)
        {
            if (kv.Key.StartsWith(CACHE_PREFIX, StringComparison.OrdinalIgnoreCase) && predicate.Invoke((kv.Value as SoftpaqInfo)!))
            {
                selectedItems.Add((kv.Value as SoftpaqInfo)!);
                yield return kv.Value as SoftpaqInfo;
            }
        }

        // ToList reads and deserializes every file once, before anything is added to the cache.
        // Files that fail to parse or hold no records are skipped.
        var spInfos = _files
                      .Select(file => file.ReadAllText(Encoding.UTF8).DeserializeXml<SoftpaqInfoRoot>()?.Softpaqs)
                      .Where(softpaqs => !softpaqs.IsNullOrEmpty())
                      .SelectMany(softpaqs => softpaqs!.Where(q => !selectedItems.Contains(q) && predicate.Invoke(q))).ToList();
        // Records that are already cached are not re-added; MemoryCache.Add would leave the
        // existing entry in place anyway.
        foreach (SoftpaqInfo softpaqInfo in spInfos.Where(softpaqInfo => !cache.Contains(GetCacheKey(softpaqInfo.SoftpaqId))))
        {
            cache.Add(GetCacheKey(softpaqInfo.SoftpaqId), softpaqInfo, new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(CACHE_TIMEOUT_VALUE) });
        }

        foreach (SoftpaqInfo softpaqInfo in spInfos)
        {
            yield return softpaqInfo;
        }
    }

    /// <summary>
    /// Saves the given softpaq information.
    /// </summary>
    /// <param name="softpaqInfo">The softpaq information.</param>
    public void Save(SoftpaqInfo? softpaqInfo)
    {
        // The record is written to the block file that covers its id, and the file is created when
        // it does not yet exist.
        string spInfoFileName = GetSpInfoFileName(softpaqInfo!.SoftpaqId);
        FileInfo spInfoFile = _directory.PathCombineFile(spInfoFileName);
        MemoryCache.Default.Remove(GetCacheKey(softpaqInfo.SoftpaqId));
        if (spInfoFile.Exists)
        {
            SoftpaqInfoRoot? spInfoRoot = spInfoFile.ReadAllText(Encoding.UTF8).DeserializeXml<SoftpaqInfoRoot>();
            if (spInfoRoot.IsNull())
            {
                _logger.LogError("Could not save softpaq info for file {FileName}", spInfoFile.FullName);
                return;
            }

            // An existing record with the same id is replaced, not duplicated, and the list is
            // re-sorted by id before the file is rewritten.
            var existing = spInfoRoot!.Softpaqs.FirstOrDefault(q => q.SoftpaqId == softpaqInfo.SoftpaqId);

            if (existing.IsNull())
            {
                spInfoRoot.Softpaqs.Add(softpaqInfo);
            }
            else
            {
                spInfoRoot.Softpaqs.Remove(existing!);
                spInfoRoot.Softpaqs.Add(softpaqInfo);
            }

            spInfoRoot.Softpaqs = spInfoRoot.Softpaqs.OrderBy(q => q.SoftpaqId).ToList();
            spInfoFile.WriteAllText(spInfoRoot.SerializeXml());
        }
        else
        {
            SoftpaqInfoRoot? spInfoRoot = new() { Softpaqs = new List<SoftpaqInfo> { softpaqInfo } };
            spInfoFile.WriteAllText(spInfoRoot.SerializeXml());
        }
    }

    /// <summary>
    /// Saves the given softpaq informations.
    /// </summary>
    /// <param name="softpaqInfos">The softpaq information.</param>
    public void Save(IEnumerable<SoftpaqInfo?> softpaqInfos)
    {
        foreach (var softpaqInfo in softpaqInfos)
        {
            this.Save(softpaqInfo);
        }
    }

    /// <summary>
    /// Gets the cache key.
    /// </summary>
    /// <param name="softpaqId">The softpaq identifier.</param>
    /// <returns>The cache key for the given softpaq id.</returns>
    private static string GetCacheKey(string softpaqId)
    {
        return CACHE_PREFIX + softpaqId;
    }

    /// <summary>
    /// Gets the cache key.
    /// </summary>
    /// <param name="softpaqId">The softpaq identifier.</param>
    /// <returns>The cache key for the given softpaq id.</returns>
    private static string GetCacheKey(int softpaqId)
    {
        return CACHE_PREFIX + softpaqId;
    }

    /// <summary>
    /// Gets the name of the sp information file.
    /// </summary>
    /// <param name="intSpId">The int sp identifier.</param>
    private string GetSpInfoFileName(int intSpId)
    {
        // Integer division rounds down to the block start, e.g. 40723 gives 40500 and end 40999,
        // so "Spinfo-40500-40999.xml".
        var blockStart = intSpId / BLOCK_SIZE * BLOCK_SIZE;
        var blockEnd = blockStart + BLOCK_SIZE - 1;
        return _spInfoFileNameFormat.Format(blockStart, blockEnd);
    }

    /// <summary>
    /// Retrieves the SoftpaqInfo for the given softpaq id.
    /// </summary>
    /// <param name="softpaqId">The softpaq id.</param>
    /// <returns>SoftpaqInfo.</returns>
    private SoftpaqInfo? RetrieveSoftpaqInfo(string softpaqId)
    {
        // The cache key uses the id text as given, while the file lookup uses the number pulled
        // out of that text.
        var intSpId = softpaqId.ExtractInt32();
        ObjectCache cache = MemoryCache.Default;
        var cacheKey = GetCacheKey(softpaqId);
        SoftpaqInfo? softpaqInfo = cache[cacheKey] as SoftpaqInfo;
        if (softpaqInfo.IsNotNull())
        {
            return softpaqInfo;
        }

        var fileName = this.GetSpInfoFileName(intSpId);
        // Only files in the known list are searched, with the name compared case-insensitively.
        var file = _files.FirstOrDefault(q => q.Name.EqualsIgnoreCase(fileName));
        if (file.IsNull() || !file!.Exists)
        {
            _logger.LogWarning("File name {FileName} does not exists.", fileName);
            return softpaqInfo;
        }

        softpaqInfo = file.ReadAllText(Encoding.UTF8).DeserializeXml<SoftpaqInfoRoot>()?.Softpaqs.FirstOrDefault(q => q.SoftpaqId == intSpId);
        if (softpaqInfo.IsNotNull())
        {
            // The sliding expiry is reset on each read, so a record that is read often stays
            // cached.
            cache.Add(GetCacheKey(softpaqId), softpaqInfo, new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(CACHE_TIMEOUT_VALUE) });
        }

        return softpaqInfo;
    }

    /// <summary>
    /// Retrieves the SoftpaqInfo for the given softpaq id.
    /// </summary>
    /// <param name="softpaqId">The softpaq id.</param>
    /// <returns>SoftpaqInfo.</returns>
    private SoftpaqInfo? RetrieveSoftpaqInfo(int softpaqId)
    {
        return RetrieveSoftpaqInfo(softpaqId.ToString());
    }
}
