/*
 * Installs a window-based TRService as TRService.Default and captures this computer's
 * configuration through a modal ImageCaptureProgressWnd. The capture returns the resulting XML as
 * a UTF-16 StreamReader, or null. Init must run before TRService.Default points here. Set records
 * the window that owns the progress dialog.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Services
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows;
    using IXVEVO.ImageAssistant.ImagePal.Common;
    using IXVEVO.ImageAssistant.ImagePal.Common.TR;
    using IXVEVO.ImageAssistant.ImagePal.Properties;
    using IXVEVO.ImageAssistant.ImagePal.Resources;
    using IXVEVO.ImageAssistant.ImagePal.Views;

    public class TRServiceEx : TRService
    {
        public static Window MainWnd { get; private set; }

        public static void Init()
        {
            TRService.Default = new TRServiceEx();
        }

        public static void Set(Window mainWnd)
        {
            // Only the first non-null window is kept, and later calls are ignored.
            if (MainWnd == null)
            {
                MainWnd = mainWnd;
            }
        }

        public override StreamReader GetThisComputerConfig()
        {
            Logger.Default.WriteLine("Capturing of 'This Computer' configuration started");

            string title = Strings.CAPTURING_IMAGE_CONFIG;
            StringBuilder xmlOut = null;
            // The capture uses the UI language currently selected.
            int langId = UILanguages.GetCurrentLangId();

            using (new WaitCursor())
            {
                try
                {
                    using (ImageCaptureProgressWnd prog =
                        new ImageCaptureProgressWnd(title,
                            langId,
                            Settings.Default.SkipBIOSSettings,
                            null,
                            Settings.Default.Silent,
                            Settings.Default.SkipPublisherCheck))
                    {
                        // If Set was never called, MainWnd is null and the dialog opens without an
                        // owner.
                        prog.Owner = MainWnd;
                        prog.ShowDialog();

                        if (!prog.Cancelled)
                        {
                            xmlOut= prog.XMLOut;
                        }
                        else
                        {
                            Logger.Default.WriteLine("Capturing of 'This Computer' configuration cancelled");
                        }

                        // An error reported by the window is rethrown so the catch below shows it,
                        // even if XML was also produced.
                        if (!string.IsNullOrEmpty(prog.LastError))
                        {
                            throw new Exception(prog.LastError);
                        }

                        if (xmlOut != null)
                        {
                            // Characters not allowed in XML are removed before encoding. The bytes
                            // are UTF-16, and the reader is created with the same encoding.
                            string workStr = XmlHelper.RemoveInvalidChars(xmlOut.ToString());

                            byte[] byteArr = Encoding.Unicode.GetBytes(workStr);
                            Logger.Default.WriteLine("Capturing of 'This Computer' configuration completed");
                            return new StreamReader(new MemoryStream(byteArr), Encoding.Unicode);
                        }
                    }
                }
                catch (Exception x)
                {
                    Logger.Default.HandledException(x, true);
                    // A message containing the unsupported-platform text is shown as a warning
                    // with its own exit code. Any other failure is shown as an error, with the
                    // failure text put in front of the message.
                    if (x.Message.Contains(Strings.APP_MSG_UNSUPPORTED_PLATFORM))
                    {
                        PopupMsg.Show(
                            x.Message,
                            title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning,
                            ExitCodeType.UnsupportedPlatform);
                    }
                    else
                    {
                        PopupMsg.Show(
                            Strings.ERR_IMAGE_CAPTURE_FAILED + x.Message,
                            title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            ExitCodeType.FailedImageCapture);
                    }
                }
            }

            // Reached after a cancel, after a handled error, or when the capture produced no XML.
            return null;
        }
    }
}
