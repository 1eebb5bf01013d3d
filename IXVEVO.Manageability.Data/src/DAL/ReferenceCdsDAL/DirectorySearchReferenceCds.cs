/*
 * Finds reference CDS XML files for a system by name under a directory tree, deserializes them and
 * writes them back. Lookups build the name <systemId>_cds.xml, enumerate files matching the search
 * pattern in all subdirectories, and deserialize only the first one whose name matches. The static
 * GetAdvisory(FileInfo) does the reading and stamps the file path into FileName, which Save later
 * uses as its target.
 */
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.ReferenceCdsModels;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace IXVEVO.Manageability.Data.DAL.ReferenceCdsDAL
{
    internal class DirectorySearchReferenceCds : IReferenceCdsApi
    {
        #region Fields

        /// <summary>
        /// {0} takes the system id, so "X1" gives "X1_cds.xml", which is compared to file names
        /// with EqualsIgnoreCase.
        /// </summary>
        private const string CDS_FILE_TEMPLATE = "{0}_cds.xml";
        private readonly DirectoryInfo _referenceCdsPath;
        private readonly string _searchString;
        private readonly ILogger _logger;

        #endregion Fields

        #region Constructors

        public DirectorySearchReferenceCds(DirectoryInfo referenceCdsPath, string searchString, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;

            _referenceCdsPath = referenceCdsPath;
            _searchString = searchString;
            // The directory must exist at construction; files are searched again on each lookup,
            // so files added later are found.
            if (!_referenceCdsPath.Exists)
            {
                throw new ArgumentException($"Directory path {_referenceCdsPath.FullName} does not exist.");
            }
        }

        #endregion Constructors

        public ReferenceCds GetAdvisories(string systemId)
        {
            var fileName = CDS_FILE_TEMPLATE.Format(systemId);

            // Name filtering happens before deserialization and the query is lazy, so only the
            // first matching file is read.
            return (from file in _referenceCdsPath.EnumerateFiles(_searchString, SearchOption.AllDirectories)
                    where file.Name.EqualsIgnoreCase(fileName) 
                    select GetAdvisory(file)).FirstOrDefault();
        }

        public DocReferenceCds GetAdvisory(string systemId, string documentId)
        {
            var fileName = CDS_FILE_TEMPLATE.Format(systemId);

            // FirstOrDefault on the outer query means only the first file with the right name is
            // examined. If that file has no Documents, or none whose ObjectName matches
            // documentId, the result is null even when a later file holds the document.
            return (from file in _referenceCdsPath.EnumerateFiles(_searchString, SearchOption.AllDirectories)
                    where file.Name.EqualsIgnoreCase(fileName)
                    select GetAdvisory(file) into cds
                    select cds.Documents?.FirstOrDefault(q => q.ObjectName.EqualsIgnoreCase(documentId))).FirstOrDefault();
        }
        
        public void Save(ReferenceCds referenceCds)
        {
            if (referenceCds.IsNull())
            {
                throw new ArgumentNullException(nameof(referenceCds));
            }

            // Overwrites the path recorded when the file was read, encoded as UTF-8.
            File.WriteAllText(referenceCds.FileName, referenceCds.Serialize(Encoding.UTF8));
        }

        public static ReferenceCds GetAdvisory(FileInfo fileInfo)
        {
            var referenceCds = fileInfo?.ReadAllText().DeserializeXml<ReferenceCds>();

            if (!referenceCds.IsNotNull())
            {
                return null;
            }

            referenceCds.FileName = fileInfo?.FullName;

            return referenceCds;
        }
    }
}
