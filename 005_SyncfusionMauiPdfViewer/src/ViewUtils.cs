namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides utility methods for view behavior and optimization.
    /// </summary>
    internal class ViewUtils
    {
        /// <summary>
        /// No-op on all platforms.
        /// </summary>
        internal static void PreserveQualityOnZoom(View view, double zoomFactor) { }
    }
}
