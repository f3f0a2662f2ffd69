/*
 * Logs a feature-usage telemetry record, tagged with SfPdfViewer and the given feature name, but
 * only while telemetry is enabled.
 */
using Syncfusion.Maui.Core;
using Syncfusion.Telemetry;

namespace Syncfusion.Maui.PdfViewer
{
    internal class TelemetryManager
    {
        internal static void LogTelemetry(string FeatureName)
        {
            if(Telemetry.Telemetry.IsTelemetryEnabled)
                TelemetryHelper.LogTelemetry(typeof(SfPdfViewer), typeof(SfPdfViewer), TelemetryComponentName.PdfViewer, true, FeatureName,"PDFViewerSDK");
        }
    }
}
