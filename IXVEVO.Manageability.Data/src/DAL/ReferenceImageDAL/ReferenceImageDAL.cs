/*
 * Public entry point for reference images, choosing a backend from the source it is built with and
 * forwarding every call to it. A directory goes to the directory-search backend, with a file
 * wildcard defaulting to *.xml and a search option defaulting to all subdirectories. A FileStream
 * goes to the stream backend, which may unpack an archive, and a SqlConnectionStringBuilder goes
 * to the SQL backend. Dispose forwards to the backend, which for a stream closes it and removes
 * its extracted files. ReferenceImageFormatException reports unreadable reference-image XML.
 */
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace IXVEVO.Manageability.Data.DAL.ReferenceImageDAL
{
    public sealed class ReferenceImageDal : DataAccessBase<IReferenceImageApi>, IReferenceImageApi
    {
        #region Constructors

        public ReferenceImageDal(DirectoryInfo searchDirectory, string wildCard = "*.xml", SearchOption option = SearchOption.AllDirectories, ILogger logger = null)
            : base(logger)
        {
            Init(searchDirectory, wildCard, option);
        }

        public ReferenceImageDal(FileStream fileStream, ILogger logger = null) : base(logger)
        {
            Init(fileStream);
        }

        public ReferenceImageDal(SqlConnectionStringBuilder sqlConnectionString, ILogger logger = null)
            : base(logger)
        {
            Init(sqlConnectionString);
        }

        #endregion Constructors
        /// <summary>
        /// args come by position from the directory constructor: args[0] is the wildcard, passed on
        /// as object, and args[1] must be a SearchOption for the cast to work. The FileStream
        /// constructor's source lands in the Stream case.
        /// </summary>
        protected override void Init(object transportType, params object[] args)
        {
            switch (transportType)
            {
                case DirectoryInfo directory:
                    InterfaceApi = new DirectorySearchReferenceImage(directory, args[0], (SearchOption)args[1], Logger);
                    break;
                case Stream stream:
                    InterfaceApi = new FileStreamReferenceImage(stream, Logger);
                    break;
                case SqlConnectionStringBuilder sqlConnection:
                    InterfaceApi = new MsSqlReferenceImage(sqlConnection, Logger);
                    break;
                default:
                    throw new ArgumentException($"Unsupported transport type: {transportType.GetType()}");
            }
        }
        
        public IEnumerable<ReferenceImage> GetReferenceImages()
        {
            return InterfaceApi.GetReferenceImages();
        }

        public IEnumerable<ReferenceImage> GetReferenceImages(Func<ReferenceImage, bool> predicate)
        {
            return InterfaceApi.GetReferenceImages(predicate);
        }

        /// <summary>
        /// Static, so a single file can be read without building a Dal or choosing a backend.
        /// </summary>
        public static ReferenceImage GetReferenceImage(FileInfo fileInfo)
        {
            return DirectorySearchReferenceImage.GetReferenceImage(fileInfo);
        }
        
        public void Save(ReferenceImage referenceImage)
        {
            InterfaceApi.Save(referenceImage);
        }


        public void Dispose()
        {
            InterfaceApi?.Dispose();
        }
    }

    /// <summary>
    /// Its two-argument form wraps the XML parser's exception as the inner exception.
    /// </summary>
    public class ReferenceImageFormatException : Exception
    {
        public ReferenceImageFormatException()
        {
        }

        public ReferenceImageFormatException(string message) : base(message)
        {
        }

        public ReferenceImageFormatException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
