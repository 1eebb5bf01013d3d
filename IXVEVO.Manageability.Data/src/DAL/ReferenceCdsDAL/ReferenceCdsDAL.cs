/*
 * Public entry point for reference CDS data, backed only by a directory search. The constructor
 * passes the directory and search pattern to Init, which requires a DirectoryInfo and at least one
 * extra argument and builds the directory-search backend from args[0].ToString(). Each public
 * method rejects null arguments with ArgumentNullException before forwarding to that backend.
 */
using IXVEVO.Manageability.Data.Interfaces;
using IXVEVO.Manageability.Data.Models.ReferenceCdsModels;
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace IXVEVO.Manageability.Data.DAL.ReferenceCdsDAL
{
    public sealed class ReferenceCdsDal : DataAccessBase<IReferenceCdsApi>, IReferenceCdsApi
    {
        public ReferenceCdsDal(DirectoryInfo referenceCdsPath, string searchPattern, ILogger logger = null) : base(logger)
        {
            // The search pattern travels through the params args, so Init reads it by position as
            // args[0].
            Init(referenceCdsPath, searchPattern);
        }
        
        protected override void Init(object transportType, params object[] args)
        {
            if (transportType.IsNull())
            {
                throw new ArgumentNullException(nameof(transportType));
            }

            // Any other transport type, a FileInfo included, is rejected.
            if (transportType is DirectoryInfo directory)
            {
                if (args.Length == 0)
                {
                    throw new ArgumentException("Directory search pattern is not defined.");
                }

                InterfaceApi = new DirectorySearchReferenceCds(directory, args[0].ToString(), Logger);
            }
            else
            {
                throw new ArgumentException("Unsupported transport Type", nameof(transportType));
            }
        }
        
        public ReferenceCds GetAdvisories(string systemId)
        {
            if (systemId.IsNull())
            {
                throw new ArgumentNullException(nameof(systemId));
            }

            return InterfaceApi.GetAdvisories(systemId);
        }

        public DocReferenceCds GetAdvisory(string systemId, string documentId)
        {
            // documentId is checked first, so when both ids are null the exception names
            // documentId.
            if (documentId.IsNull())
            {
                throw new ArgumentNullException(nameof(documentId));
            }
            if (systemId.IsNull())
            {
                throw new ArgumentNullException(nameof(systemId));
            }

            return InterfaceApi.GetAdvisory(systemId, documentId);
        }

        public void Save(ReferenceCds referenceCds)
        {
            if (referenceCds.IsNull())
            {
                throw new ArgumentNullException(nameof(referenceCds));
            }

            InterfaceApi.Save(referenceCds);
        }
    }
}
