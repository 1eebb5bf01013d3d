/*
 * Central message-box helper. It either shows a dialog or, in silent mode, shows nothing and may
 * shut the application down with an exit code. Set(App, bool) assigns the app and silent flag only
 * while TheApp is still null, and Set(Window) assigns the owner window only while MainWnd is still
 * null. Show uses the WPF MessageBox, owned by MainWnd when one is set. ShowAlwaysOnTop uses a
 * WinForms box owned by a new top-most Form. In silent mode both return Cancel, and they shut down
 * only when an App was set and the exit code is not Continue.
 */
using System.Windows;
using System.Windows.Forms;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public static class PopupMsg
    {
        public static App TheApp { get; private set; }
        public static Window MainWnd { get; private set; }
        public static bool IsSilent { get; private set; }

        public static void Set(App theApp, bool isSilent = false)
        {
            if (TheApp is null)
            {
                TheApp = theApp;
                IsSilent = isSilent;
            }
        }

        public static void Set( Window mainWnd )
        {
            if (MainWnd is null)
            {
                MainWnd = mainWnd;
            }
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, Common.TR.ExitCodeType exitCodeType = Common.TR.ExitCodeType.Continue)
        {
            if (!IsSilent)
            {
                if (MainWnd == null)
                    return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
                else
                    return System.Windows.MessageBox.Show(MainWnd, messageBoxText, caption, button, icon);
            }
            else
            {
                if ((TheApp != null) && (exitCodeType != Common.TR.ExitCodeType.Continue))           // Set to Continue to just return
                {
                    Logger.Default.Verbose("PopupMsg.Show");
                    Logger.Default.WriteLine("Exiting with exit code: {0}", exitCodeType);
                    TheApp.Shutdown((int)exitCodeType);
                }

                // Silent mode returns Cancel whether or not a shutdown was requested.
                return MessageBoxResult.Cancel;
            }
        }

        public static DialogResult ShowAlwaysOnTop(string messageBoxText, string caption, MessageBoxButtons button, MessageBoxIcon icon, Common.TR.ExitCodeType exitCodeType = Common.TR.ExitCodeType.Continue)
        {
            if (!IsSilent)
            {
               return System.Windows.Forms.MessageBox.Show(new Form() { TopMost = true}, messageBoxText, caption, button, icon);
            }
            else
            {
                if ((TheApp != null) && (exitCodeType != Common.TR.ExitCodeType.Continue))
                {
                    Logger.Default.Verbose("PopupMsg.ShowAlwaysOnTop");
                    Logger.Default.WriteLine("Exiting with exit code: {0}", exitCodeType);
                    TheApp.Shutdown((int)exitCodeType);
                }
                return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Unlike Show, in silent mode this shuts down for any exit code, Continue included; in
        /// interactive mode it does nothing.
        /// </summary>
        public static void ExitApp(Common.TR.ExitCodeType exitCodeType)
        {
            if (IsSilent == true)
            {
                Logger.Default.Verbose("PopupMsg.ExitApp");
                Logger.Default.WriteLine("Exiting with exit code: {0}", exitCodeType);
                TheApp.Shutdown((int)exitCodeType);
            }
        }
    } 
}
