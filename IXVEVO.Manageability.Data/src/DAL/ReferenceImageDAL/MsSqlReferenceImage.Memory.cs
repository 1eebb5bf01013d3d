using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.Data.DAL.ReferenceImageDAL
{
    /// <summary>
    /// Reference images are the rows of the ReferenceImage table (Sql/Schema.sql), named by their
    /// FileName as the folder source names them by path.
    /// </summary>
    internal partial class MsSqlReferenceImage
    {
        private const string TABLE = "ReferenceImage";

        /// <summary>
        /// Evaluated lazily, one row at a time, as the folder source reads one file at a time.
        /// </summary>
        public IEnumerable<ReferenceImage> GetReferenceImages()
        {
            return SqlDocumentTable.Read(_connectionString, TABLE).Select(row =>
            {
                var refImage = row.Value.DeserializeXml<ReferenceImage>();
                refImage.FileName = row.Key;
                return refImage;
            });
        }

        public IEnumerable<ReferenceImage> GetReferenceImages(Func<ReferenceImage, bool> predicate)
        {
            if (predicate.IsNull())
                throw new ArgumentNullException(nameof(predicate));

            return GetReferenceImages().Where(predicate);
        }

        /// <summary>
        /// Writes the row named by FileName, which must be set as for the folder source.
        /// </summary>
        public void Save(ReferenceImage referenceImage)
        {
            if (referenceImage.FileName.IsNullOrEmpty())
                throw new ArgumentNullException("FileName cannot be null");

            SqlDocumentTable.Write(_connectionString, TABLE, referenceImage.FileName, referenceImage.Serialize());
        }
    }
}
