/*
 * Holds a current and a new password as SecureString copies made at construction, so disposing
 * this object leaves the caller's strings untouched. Either copy stays null when no value is
 * passed. Dispose releases both copies and sets them to null, and the _disposed flag makes later
 * calls do nothing.
 */
using System;
using System.Security;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class Password : IDisposable
    {
        private bool _disposed;

        public SecureString CurrentPassword { get; private set; }
        public SecureString NewPassword { get; private set; }

        public Password(SecureString currentPassword, SecureString newPassword)
        {
            if (currentPassword != null)
            {
                CurrentPassword = currentPassword.Copy();
            }
            if (newPassword != null)
            {
                NewPassword = newPassword.Copy();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CurrentPassword?.Dispose();
                    CurrentPassword = null;
                    NewPassword?.Dispose();
                    NewPassword = null;
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
