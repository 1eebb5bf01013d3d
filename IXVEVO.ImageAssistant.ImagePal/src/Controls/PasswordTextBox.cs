using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Password entry that hands the typed password on only as a SecureString. PasswordChanged is
    /// raised with this control as the sender, so a command can read SecurePassword from it.
    /// </summary>
    public class PasswordTextBox : UserControl
    {
        private readonly PasswordBox _passwordBox = new PasswordBox();

        public event RoutedEventHandler PasswordChanged;

        public PasswordTextBox()
        {
            Content = _passwordBox;
            _passwordBox.PasswordChanged += (s, e) => PasswordChanged?.Invoke(this, e);
        }

        /// <summary>
        /// A new copy of the password each time it is read.
        /// </summary>
        public SecureString SecurePassword => _passwordBox.SecurePassword;
    }
}
