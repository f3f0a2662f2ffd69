using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Contains data related to the <see cref = "SfPdfViewer.HyperlinkClicked"/> event.
    /// </summary>
    public class HyperlinkClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the hyperlink of the <see cref = "Link"/>.
        /// </summary>
        public string? Uri { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether hyperlink is handled or not.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HyperlinkClickedEventArgs"/> class.
        /// </summary>
        /// <param name="uri">The hyperlink of the <see cref="Link"/>.</param>
        internal HyperlinkClickedEventArgs(string? uri)
        {
            // The URI may be null. Handled starts false until a handler sets it.
            Uri = uri;
        }
    }
}
