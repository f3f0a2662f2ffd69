using System;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Exposes information about a requested PDF pan mode change.
    /// </summary>
    internal class PanModeChangeRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether pan mode should be enabled.
        /// </summary>
        internal bool EnablePan { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the active pointer device type.
        /// </summary>
        internal PointerDeviceType PointerType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanModeChangeRequestedEventArgs"/> class.
        /// </summary>
        /// <param name="enablePan">Indicates whether pan mode should be enabled.</param>
        /// <param name="pointerType">The active pointer device type.</param>
        public PanModeChangeRequestedEventArgs(bool enablePan, PointerDeviceType pointerType)
        {
            // The requested pan state travels with the pointer device type, so handlers can decide
            // per device whether to turn panning on or off.
            EnablePan = enablePan;
            PointerType = pointerType;
        }
    }
}
