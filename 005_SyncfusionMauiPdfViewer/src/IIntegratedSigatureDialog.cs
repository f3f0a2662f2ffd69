using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides a lightweight tabbed dialog for signature field signing,
    /// with Draw and Text tabs.
    /// </summary>
    internal interface IIntegratedSigatureDialog
    {
        /// <summary>
        /// Occurs when a signature is created and ready to be applied.
        /// </summary>
        internal event EventHandler SignatureCreated;

        /// <summary>
        /// Occurs when the dialog requests to close.
        /// </summary>
        internal event EventHandler CloseRequested;
    }
}
