/*
 * Holds a stream and a logger as a stream-backed platform list source. Dispose disposes the stream
 * through a null-conditional call, so this object owns the stream it is given and a null stream is
 * tolerated on disposal.
 */
using IXVEVO.Manageability.Data.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.IO;

namespace IXVEVO.Manageability.Data.DAL.PlatformListDAL
{
    internal partial class FileStreamPlatformList : IPlatformListApi, IDisposable
    {
        private readonly Stream _stream;
        private readonly ILogger _logger;
        
        public FileStreamPlatformList(Stream stream, ILogger logger = null)
        {
            _logger = logger ?? NullLogger.Instance;
            _stream = stream;

        }

        public void Dispose()
        {
            _stream?.Dispose();
        }
    }
}
