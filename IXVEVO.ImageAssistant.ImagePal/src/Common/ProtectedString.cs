using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// This class uses Windows DPAPI via ProtectedData API to encrypt a sensitive string so it can be stored on disk.
    /// The encrypted data can only be decrypted by the same windows logon account that performed the encryption.
    /// Therefore the mechanism is suitable for decrypting the data in the same context as the running process.
    /// </summary>
    public static class ProtectedString
    {
        /// <summary>
        /// The decoded string briefly exists as a managed string, which cannot be cleared; the BSTR
        /// is freed and zeroed.
        /// </summary>
        public static string Encrypt(SecureString ss)
        {
            byte[] dataToEncrypt = null;

            IntPtr ssToBSTR = Marshal.SecureStringToBSTR(ss);
            try
            {
                string strToEncrypt = Marshal.PtrToStringBSTR(ssToBSTR);
                dataToEncrypt = ProtectedData.Protect(Encoding.Unicode.GetBytes(strToEncrypt), _Entropy, DataProtectionScope.CurrentUser);
            }
            finally
            {
                // Ensure that the imoprtant content is zero'd as soonas possible.
                Marshal.ZeroFreeBSTR(ssToBSTR);
            }

            return Convert.ToBase64String(dataToEncrypt);
        }

        /// <summary>
        /// Copies the string into a read-only SecureString and encrypts that; a null string throws.
        /// </summary>
        public static string Encrypt(string str)
        {
            SecureString ss = new SecureString();
            foreach (char ch in str)
                ss.AppendChar(ch);
            ss.MakeReadOnly();
            return Encrypt(ss);
        }

        /// <summary>
        /// Empty input, bad base64 or data protected by another account all yield an empty
        /// SecureString, not an exception.
        /// </summary>
        public static SecureString Decrypt(string encryptedData)
        {
            // only process non-empty string
            if (!string.IsNullOrEmpty(encryptedData))
            {
                try
                {
                    byte[] clearBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), _Entropy, DataProtectionScope.CurrentUser);

                    SecureString ss = new SecureString();
                    char[] chars = Encoding.Unicode.GetChars(clearBytes);
                    foreach (char ch in chars)
                    {
                        ss.AppendChar(ch);
                    }

                    // Ensure that the imoprtant content is zero'd as soonas possible.
                    Array.Clear(clearBytes, 0, clearBytes.Count());
                    Array.Clear(chars, 0, chars.Count());

                    return ss;
                }
                catch (Exception ex)
                {
                    // The encrypted text is logged, not the plain text.
                    Logger.Default.WriteLine("Error occurred trying to Decrypt string " + encryptedData +  ": " + ex.Message);
                }
            }
            return new SecureString();
        }

        /// <summary>
        /// Extra entropy passed to DPAPI; decrypting requires exactly these same bytes.
        /// </summary>
        private static byte[] _Entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    }
}
