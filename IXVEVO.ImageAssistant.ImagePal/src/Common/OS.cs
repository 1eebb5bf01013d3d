/*
 * Windows version subclasses of OSWindows, each exposing its version number as a VERSION constant.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class OSWin7 : OSWindows
    {
        public const string VERSION = "6.1";
    }

    public class OSWin81 : OSWindows
    {
        public const string VERSION = "6.3";
    }
}
