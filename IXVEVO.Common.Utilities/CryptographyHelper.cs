using System;
using System.IO;
using System.Security.Cryptography;

namespace IXVEVO.Common.Utilities
{
    public static class CryptographyHelper
    {
        /// <summary>
        /// The SHA-256 digest of a file as upper-case hex.
        /// </summary>
        public static string GetSHA256Hash(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
