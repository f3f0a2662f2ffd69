// Stands in for Syncfusion's usage telemetry (Syncfusion.Telemetry.Telemetry, Syncfusion.Maui.Core's TelemetryHelper
// and TelemetryComponentName): nothing is ever sent; telemetry is off, and were a host to switch it on, entries would
// only be traced inside the process.
using System.Diagnostics;

namespace Syncfusion.Telemetry
{
    public static class Telemetry
    {
        /// <summary>
        /// Gets or sets whether feature use is recorded; off unless the host turns it on.
        /// </summary>
        public static bool IsTelemetryEnabled { get; set; }
    }
}

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Components that report their use.
    /// </summary>
    public enum TelemetryComponentName
    {
        Viewer,
        PdfViewer,
    }

    public static class TelemetryHelper
    {
        /// <summary>
        /// Records that a control or one of its features was used: only while telemetry is on, and only to the
        /// process's trace listeners; nothing leaves the process.
        /// </summary>
        public static void LogTelemetry(Type controlType, Type featureType, TelemetryComponentName component, bool isFeature, string featureName, string product)
        {
            if (Syncfusion.Telemetry.Telemetry.IsTelemetryEnabled)
            {
                Trace.WriteLine($"telemetry: {product} {component} {controlType.Name}/{featureType.Name}{(isFeature ? " " + featureName : string.Empty)}");
            }
        }
    }
}
