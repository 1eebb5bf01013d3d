/*
 * Unpacks a cabinet archive held in a stream, either straight into a caller's folder or into a
 * private temp directory whose files are then passed one at a time to a callback. The callback
 * path creates its temp directory on first use, reuses it on later calls, and deletes it when the
 * object is disposed. Each extracted file reaches the callback as an Entry carrying its name,
 * size, write time and, when a callback is given, an in-memory copy of its bytes. Errors are
 * logged and reported as a false return rather than thrown.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    #region Using Statements

    using System;
    using System.Collections.Generic;
    using System.IO;

    using IXVEVO.ImageAssistant.ImagePal.Common;
    using IXVEVO.Manageability.Compression;
    using IXVEVO.Manageability.Compression.Interfaces;

    #endregion

    public class CabFile : IDisposable
    {
        #region Constructor

        public CabFile(Stream cabStream, long offset = 0)
        {
            CabStream = cabStream;
            CabStreamOffset = offset;
        }

        #endregion

        #region Properties

        public Stream CabStream { get; }

        public long CabStreamOffset { get; }

        #endregion

        #region Members

        public bool ExtractFiles(ExtractedFile delegateExtractedFile)
        {
            try
            {
                // Created only on the first call; later calls extract into the same directory, so
                // every file already in it is enumerated again alongside the new ones.
                _tempDirectory ??= Path.GetTempPath().ToDirectoryInfo().PathCombineDirectory(Path.GetRandomFileName());
                _tempDirectory.EnsureDirectoryExists();

                // A non-seekable stream is read from wherever it currently stands, and
                // CabStreamOffset is ignored.
                if (CabStream.CanSeek)
                {
                    CabStream.Position = CabStreamOffset;
                }

                using var unpack = CompressionStream.Unpack(CabStream);
                unpack.ExtractFiles(_tempDirectory.FullName);

                foreach (var file in _tempDirectory.EnumerateFiles())
                {
                    // Data gets a MemoryStream only when a callback exists; with no callback it is
                    // null and the copy below is skipped.
                    var entry = new Entry(file.Name, file.Length.ToInt32(), file.LastWriteTime, delegateExtractedFile.IsNotNull() ? new MemoryStream() : null);

                    if (entry.Data.IsNotNull())
                    {
                        using var fs = file.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                        fs.CopyTo(entry.Data);

                        // Rewinds the copy so the callback reads it from its first byte rather
                        // than from its end.
                        entry.Data.Position = 0;
                    }

                    // The entry is not disposed here, so its MemoryStream stays with the callback.
                    delegateExtractedFile?.Invoke(entry);
                }
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine(string.Format("Error extracting file(s): {0}", ex));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the callback overload, this neither seeks to CabStreamOffset nor uses the temp
        /// directory; it reads from the stream's current position.
        /// </summary>
        public bool ExtractFiles(string destFolder)
        {
            try
            {
                using var unpack = CompressionStream.Unpack(CabStream);
                unpack.ExtractFiles(destFolder);
            }
            catch (Exception e)
            {
                Logger.Default.WriteLine("Info - " + e.Message + " trying cab extraction.");
                return false;
            }
            return true;
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The temp directory is deleted only on the Dispose() path; when the finalizer runs
        /// instead, it stays on disk, and a second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                _tempDirectory?.Delete(true);
            }

            _disposed = true;
        }

        ~CabFile()
        {
            Dispose(false);
        }

        #endregion

        #region Data

        public delegate void ExtractedFile(Entry entry);

        private bool _disposed;
        private DirectoryInfo _tempDirectory;

        #endregion

        #region Nested types

        public class Entry : IDisposable
        {
            #region Constructor

            public Entry(string name, int size, DateTime lastWriteTime, MemoryStream data)
            {
                Name = name;
                Size = size;
                LastWriteTime = lastWriteTime;
                Data = data;
            }

            #endregion

            #region Properties

            public string Name { get; }

            public int Size { get; }

            public DateTime LastWriteTime { get; }

            public MemoryStream Data { get; private set; }

            #endregion

            #region IDisposable

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (_disposed) return;

                if (disposing)
                {
                    _fs?.Close();
                    _fs?.Dispose();
                    _fs = null;

                    // After disposal Data reads null, so a caller holding the entry must not use
                    // its stream afterwards.
                    Data?.Dispose();
                    Data = null;
                }

                _disposed = true;
            }

            ~Entry()
            {
                Dispose(false);
            }

            #endregion

            #region Data

            private bool _disposed;
            private FileStream _fs;

            #endregion
        }

        #endregion
    }
}
