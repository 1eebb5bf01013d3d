/*
 * Manages the BIOS setup password files written into a download folder. The Usage given to the
 * constructor decides which file names are set: Use sets the current-password file, Set sets the
 * new-password file, Change sets both, and None sets neither. CreatePasswordFile or
 * WritePasswordFile records DownloadFolder and writes the data. CreatePasswordFile clears any file
 * name whose file it could not produce. MoveTo and CopyTo then act on DownloadFolder and on
 * whichever file names are still set, so they depend on one of the writing methods having run
 * first.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class PasswordBIOSAdmin : Password
    {
        public enum Usage { None, Use, Set, Change };
        public const string NEW_PASSWORD_FILE = "newbiossetuppwd.bin";
        public const string CURRENT_PASSWORD_FILE = "currentbiossetuppwd.bin";

        /// <summary>
        /// Fixed at construction; the file names derived from it may later be cleared by
        /// CreatePasswordFile.
        /// </summary>
        public Usage For { get;  }
        public string DownloadFolder { get; private set; }
        public string CurrentPwdFileName { get; private set; }
        public string NewPwdFileName { get; private set; }


        /// <summary>
        /// With Usage.None both names stay null, so CreatePasswordFile writes nothing and returns
        /// true for any non-empty folder.
        /// </summary>
        public PasswordBIOSAdmin(Usage usage, SecureString currentPassword, SecureString newPassword) : base(currentPassword, newPassword)
        {
            For = usage;

            if (usage == Usage.Use)
            {
                CurrentPwdFileName = CURRENT_PASSWORD_FILE;
            }
            else if (usage == Usage.Set)
            {
                NewPwdFileName = NEW_PASSWORD_FILE;
            }
            else if (usage == Usage.Change)
            {
                CurrentPwdFileName = CURRENT_PASSWORD_FILE;
                NewPwdFileName = NEW_PASSWORD_FILE;
            }
        }

        /// <summary>
        /// Each needed file is handled in turn. A failure clears that file's name and sets the
        /// result to false, but the other file is still attempted, so true means every file named
        /// at construction was produced. A missing folder is created first.
        /// </summary>
        public bool CreatePasswordFile(string downloadFolder, InterProc ipc, string biosPwdFilePath = null)
        {
            bool result = true; // Default to success

            // An empty SecureString counts the same as no password.
            bool HasCurrentPassword = (CurrentPassword != null) && (CurrentPassword.Length > 0);
            bool HasNewPassword = (NewPassword != null) && (NewPassword.Length > 0);

            // An empty folder fails before any property or file changes.
            if (downloadFolder.IsNullOrEmpty())
            {
                Logger.Default.Verbose("CreatePasswordFile failed -- downloadFolder is null or empty");
                return false;
            }

            DownloadFolder = downloadFolder;

            DirectoryInfo dirInfo = new DirectoryInfo(DownloadFolder);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }

            if (CurrentPwdFileName != null)
            {
                string currentPwdPath = Path.Combine( downloadFolder, CurrentPwdFileName);
                // An existing password file is used only when no current password string was
                // supplied; a supplied string always goes through ipc instead.
                if (!string.IsNullOrEmpty(biosPwdFilePath) && File.Exists(biosPwdFilePath) && !HasCurrentPassword )
                {
                    FileInfo fileInfo = new FileInfo(biosPwdFilePath);
                    // A file of 0 or 1 bytes is treated as holding no password.
                    if (fileInfo.Length <= 1)
                    {
                        CurrentPwdFileName = null;
                        result = false;
                        Logger.Default.WriteLine("ERROR: BIOS password not provided. BIOS password file will not be created.");
                    }
                    else
                    {
                        try
                        {
                            // When the source path already is the target path, compared
                            // case-insensitively, no copy is attempted and the existing file is
                            // kept.
                            if (string.Compare(biosPwdFilePath, currentPwdPath, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                File.Copy(biosPwdFilePath, currentPwdPath, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            CurrentPwdFileName = null;
                            result = false;
                            Logger.Default.Verbose("CreatePasswordFile threw an exception " + ex.Message);
                        }
                    }
                }
                else if (HasCurrentPassword )
                {
                    // A current password string can only be written through the InterProc object,
                    // so without one the current file fails.
                    if (ipc.IsNull())
                    {
                        CurrentPwdFileName = null;
                        result = false;
                        Logger.Default.Verbose("CreatePasswordFile failed -- ipc is null");
                    }
                    else if (!ipc.CreateBiosAdminPasswordFile( currentPwdPath, CurrentPassword))
                    {
                        CurrentPwdFileName = null;
                        result = false;
                        Logger.Default.Verbose("CreatePasswordFile failed to create the BIOS Admin password file.");
                    }
                }
                else
                {
                    CurrentPwdFileName = null;
                    result = false;
                    Logger.Default.WriteLine("ERROR: BIOS password not provided. BIOS password file will not be created.");
                }
            }

            if (NewPwdFileName.IsNotNull())
            {
                // A missing new password clears the file name and marks the result as failed.
                if (!HasNewPassword)
                {
                    NewPwdFileName = null;
                    result = false;
                    Logger.Default.WriteLine("ERROR: New BIOS password not provided. New BIOS password file will not be created.");
                }
                else
                {
                    // Unlike the current password, the new password has no file-path alternative
                    // and is written only through ipc.
                    string newPwdPath = Path.Combine(downloadFolder, NewPwdFileName);
                    if (ipc.IsNull() || !ipc.CreateBiosAdminPasswordFile(newPwdPath, NewPassword))
                    {
                        NewPwdFileName = null;
                        result = false;
                        Logger.Default.Verbose("CreatePasswordFile failed to create the new BIOS Admin password file.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decodes the Base64 text and writes the raw bytes to the current-password file, returning
        /// its path, or an empty string when the folder or the data is empty. CurrentPwdFileName is
        /// not changed here. Invalid Base64 makes Convert throw a FormatException inside the using
        /// block, which this method does not catch.
        /// </summary>
        public string WritePasswordFile(string downloadFolder, string base64EncodedData)
        {
            if (downloadFolder.IsNullOrEmpty())
            {
                Logger.Default.Verbose("WritePasswordFile failed -- downloadFolder is null or empty");
                return string.Empty;
            }

            DownloadFolder = downloadFolder;

            DirectoryInfo dirInfo = new DirectoryInfo(DownloadFolder);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }

            if (!string.IsNullOrEmpty(base64EncodedData))
            {
                string currentPwdPath = Path.Combine(downloadFolder, CURRENT_PASSWORD_FILE);
                // FileMode.Create replaces any existing file, and it does so before the data is
                // decoded.
                using (FileStream fs = new FileStream(currentPwdPath, FileMode.Create))
                {
                    Byte[] data = Convert.FromBase64String(base64EncodedData);
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }
                return currentPwdPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// The early return compares the paths as plain strings, so a difference only in case or a
        /// trailing separator still counts as a move. DownloadFolder is updated only after every
        /// move succeeds; an exception is logged and DownloadFolder keeps the old folder.
        /// </summary>
        public void MoveTo(string newDownloadFolder)
        {
            if (DownloadFolder == newDownloadFolder)
                return;

            try
            {
                string oldDownloadFolder = DownloadFolder;
                Directory.CreateDirectory(newDownloadFolder);

                if (CurrentPwdFileName != null)
                {
                    File.Move(Path.Combine(oldDownloadFolder, CurrentPwdFileName), Path.Combine(newDownloadFolder, CurrentPwdFileName));
                }
                if (NewPwdFileName != null)
                {
                    File.Move(Path.Combine(oldDownloadFolder, NewPwdFileName), Path.Combine(newDownloadFolder, NewPwdFileName));
                }
                DownloadFolder = newDownloadFolder;
            }
            catch (Exception ex)
            {
                Logger.Default.Error("Exception in MoveTo() method: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies, and does not move, the named files, overwriting any already at the destination.
        /// A blank destination or source folder skips the work, and errors are logged rather than
        /// thrown.
        /// </summary>
        public void CopyTo(string copyDownloadFolder)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(copyDownloadFolder))
                {
                    Logger.Default.Verbose("Copy BIOS admin password skipped because destination folder is null or empty");
                    return;
                }
                if (string.IsNullOrWhiteSpace(DownloadFolder))
                {
                    Logger.Default.Verbose("Copy BIOS admin password skipped because source DownloadFolder is null or empty");
                    return;
                }

                Directory.CreateDirectory(copyDownloadFolder);

                if (CurrentPwdFileName != null)
                {
                    File.Copy(Path.Combine(DownloadFolder, CurrentPwdFileName), Path.Combine(copyDownloadFolder, CurrentPwdFileName), true);
                }
                else
                {
                    Logger.Default.Verbose("Copy BIOS admin password skipped file copy because CurrentPwdFileName is null");
                }
                if (NewPwdFileName != null)
                {
                    File.Copy(Path.Combine(DownloadFolder, NewPwdFileName), Path.Combine(copyDownloadFolder, NewPwdFileName), true);
                }
            }
            catch (Exception ex)
            {
                Logger.Default.Error("Exception in CopyTo() method: " + ex.Message);
            }
        }
    }
}
