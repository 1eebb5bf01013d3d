using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The link to the program that started this one with /ipc:name: a named pipe of that name,
    /// over which the starting program does work for this one. It writes the encrypted BIOS
    /// administrator password files, since only it holds the means to encrypt them.
    /// A request is a command, a file path and a password (BinaryWriter strings); the answer is
    /// one boolean.
    /// </summary>
    public class InterProc
    {
        public const string CREATE_BIOS_ADMIN_PASSWORD_FILE = "CreateBiosAdminPasswordFile";

        private const int CONNECT_TIMEOUT_MS = 5000;

        public InterProc(string pipeName)
        {
            PipeName = pipeName;
        }

        public string PipeName { get; }

        /// <summary>
        /// Has the starting program write the password, encrypted, to path. False when it could
        /// not be reached or did not write the file.
        /// </summary>
        public bool CreateBiosAdminPasswordFile(string path, SecureString password)
        {
            IntPtr bstr = IntPtr.Zero;
            try
            {
                using (var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
                {
                    pipe.Connect(CONNECT_TIMEOUT_MS);
                    using (var writer = new BinaryWriter(pipe, Encoding.UTF8, true))
                    using (var reader = new BinaryReader(pipe, Encoding.UTF8, true))
                    {
                        writer.Write(CREATE_BIOS_ADMIN_PASSWORD_FILE);
                        writer.Write(path);
                        bstr = Marshal.SecureStringToBSTR(password);
                        writer.Write(Marshal.PtrToStringBSTR(bstr));
                        writer.Flush();
                        return reader.ReadBoolean() && File.Exists(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.Error($"The BIOS administrator password file could not be created through '{PipeName}': {ex.Message}");
                return false;
            }
            finally
            {
                if (bstr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr);
                }
            }
        }
    }
}
