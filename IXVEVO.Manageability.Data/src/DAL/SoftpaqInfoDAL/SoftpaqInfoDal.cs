using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.SpInfoModels;
using Microsoft.Extensions.Logging;

namespace IXVEVO.Manageability.Data.DAL.SoftpaqInfoDAL
{
    /// <summary>
    /// The Softpaq Information Retrievel Class.
    /// </summary>
    /// <seealso cref="DataAccessBase{TApi}" />
    /// <seealso cref="ISoftpaqInfoApi" />
    public sealed class SoftpaqInfoDal : DataAccessBase<ISoftpaqInfoApi>, ISoftpaqInfoApi
    {
        /// <summary>
        /// Ids below this value are rejected before any lookup reaches the underlying store.
        /// </summary>
        private const int MINIMUM_SOFTPAQ_ID = 40000;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftpaqInfoDal"/> class from <see cref="DirectoryInfo"/>.
        /// </summary>
        /// <param name="directory">The Spinfo locations.</param>
        /// <param name="logger">The logger.</param>
        public SoftpaqInfoDal(DirectoryInfo directory, ILogger? logger = null) : base(logger)
        {
            if (directory.IsNull())
            {
                throw new ArgumentNullException(nameof(directory));
            }

            this.Init(directory);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftpaqInfoDal"/> class from list of filenames.
        /// </summary>
        /// <param name="files">The Spinfo locations.</param>
        /// <param name="logger">The logger.</param>
        public SoftpaqInfoDal(IEnumerable<FileInfo> files, ILogger? logger = null) : base(logger)
        {
            if (files.IsNull())
            {
                throw new ArgumentNullException(nameof(files));
            }

            this.Init(files);
        }

        /// <summary>
        /// Gets the softpaq information for the given softpaq id.
        /// </summary>
        /// <param name="softpaqId">The softpaq identifier.</param>
        /// <returns>SoftpaqInfo.</returns>
        public SoftpaqInfo? GetSoftpaqInfo(string softpaqId)
        {
            if (softpaqId.IsNull())
            {
                throw new ArgumentNullException(nameof(softpaqId));
            }

            // For a string id, the check applies to the number extracted from the text, not to the
            // text itself.
            if (softpaqId.ExtractInt32() < MINIMUM_SOFTPAQ_ID)
            {
                throw new ArgumentOutOfRangeException(nameof(softpaqId), $"Softpaq Id should be greater than or equal to {MINIMUM_SOFTPAQ_ID}");
            }

            return this.InterfaceApi.GetSoftpaqInfo(softpaqId);
        }

        /// <summary>
        /// Gets the softpaq information for the given softpaq id.
        /// </summary>
        /// <param name="softpaqId">The softpaq identifier.</param>
        /// <returns>SoftpaqInfo.</returns>
        public SoftpaqInfo? GetSoftpaqInfo(int softpaqId)
        {
            if (softpaqId < MINIMUM_SOFTPAQ_ID)
            {
                throw new ArgumentOutOfRangeException(nameof(softpaqId), $"Softpaq Id should be greater than or equal to {MINIMUM_SOFTPAQ_ID}");
            }

            return this.InterfaceApi.GetSoftpaqInfo(softpaqId);
        }


        /// <summary>
        /// Gets the softpaq information for the given softpaq ids.
        /// </summary>
        /// <param name="softpaqIds">The softpaq ids.</param>
        /// <returns>IEnumerable&lt;SoftpaqInfo&gt;.</returns>
        public IEnumerable<SoftpaqInfo?> GetSoftpaqInfos(IEnumerable<string> softpaqIds)
        {
            // The ids are materialized once, so a lazy sequence is not enumerated twice. An empty
            // list is rejected just like a null one.
            var enumerable = softpaqIds as string[] ?? softpaqIds.ToArray();
            if (enumerable.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(softpaqIds));
            }

            return this.InterfaceApi.GetSoftpaqInfos(enumerable);
        }

        /// <summary>
        /// Gets the softpaq information for the given softpaq ids.
        /// </summary>
        /// <param name="softpaqIds">The softpaq ids.</param>
        /// <returns>IEnumerable&lt;SoftpaqInfo&gt;.</returns>
        public IEnumerable<SoftpaqInfo?> GetSoftpaqInfos(IEnumerable<int> softpaqIds)
        {
            var enumerable = softpaqIds as int[] ?? softpaqIds.ToArray();
            // An empty id list is rejected the same way as a null one.
            if (enumerable.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(softpaqIds));
            }

            return this.InterfaceApi.GetSoftpaqInfos(enumerable);
        }

        /// <summary>
        /// Gets the softpaq information for the given softpaq ids.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns>IEnumerable&lt;SoftpaqInfo&gt;.</returns>
        public IEnumerable<SoftpaqInfo?> GetSoftpaqInfos(Func<SoftpaqInfo, bool> predicate)
        {
            if (predicate.IsNull())
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            return this.InterfaceApi.GetSoftpaqInfos(predicate);
        }

        /// <summary>
        /// Saves the given softpaq information.
        /// </summary>
        /// <param name="softpaqInfo">The softpaq information.</param>
        public void Save(SoftpaqInfo softpaqInfo)
        {
            if (softpaqInfo.IsNull())
            {
                throw new ArgumentNullException(nameof(softpaqInfo));
            }

            this.InterfaceApi.Save(softpaqInfo);
        }

        /// <summary>
        /// Saves the given softpaq informations.
        /// </summary>
        /// <param name="softpaqInfos">The softpaq information.</param>
        public void Save(IEnumerable<SoftpaqInfo?> softpaqInfos)
        {
            // Calling ToArray on a null sequence throws before the null check below is reached.
            var enumerable = softpaqInfos as SoftpaqInfo[] ?? softpaqInfos.ToArray();
            if (enumerable.IsNull())
            {
                throw new ArgumentNullException(nameof(softpaqInfos));
            }

            this.InterfaceApi.Save(enumerable);
        }

        /// <summary>
        /// Initialize the object considering the type of the transport and/or parameters.
        /// </summary>
        /// <param name="transportType">Type of transport.</param>
        /// <param name="args">The arguments.</param>
        protected override void Init(object transportType, params object[] args)
        {
            // A DirectoryInfo argument picks the directory-based store; any other argument type
            // leaves InterfaceApi unset.
            if (transportType is DirectoryInfo directory)
            {
                this.InterfaceApi = new DirectoryInfoSoftpaqInfo(directory, this.Logger);
                return;
            }

            if (transportType is IEnumerable<FileInfo> files)
            {
                this.InterfaceApi = new DirectoryInfoSoftpaqInfo(files, this.Logger);
            }
        }
    }
}
