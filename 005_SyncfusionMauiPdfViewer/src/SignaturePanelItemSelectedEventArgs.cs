using Microsoft.Maui.Graphics;
using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for the signature panel item selection event.
    /// </summary>
    internal class SignaturePanelItemSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the signature form field associated with the clicked item.
        /// </summary>
        internal SignatureFormField Field { get; set; }
    }
}
