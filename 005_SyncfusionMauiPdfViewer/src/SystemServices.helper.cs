#if WINDOWS
using Microsoft.UI.Xaml.Automation.Peers;
#endif
namespace Syncfusion.Maui.PdfViewer
{
    internal class SystemServicesHelper
    {
#if WINDOWS
        internal static bool IsScreenReaderOn()
        {
            try
            {
                return AutomationPeer.ListenerExists(AutomationEvents.PropertyChanged);
            }
            catch (Exception)
            {
                return false;
            }
        }
#else
        internal static bool IsScreenReaderOn() => false;
#endif
    }
}
