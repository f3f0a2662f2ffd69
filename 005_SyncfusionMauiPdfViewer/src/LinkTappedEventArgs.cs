using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for the PDF document link tapped event.
    /// </summary>
    internal class LinkTappedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether source link of the tapped event.
        /// </summary>
        internal LinkView? LinkView { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinkTappedEventArgs"/> class.
        /// </summary>
        /// <param name="linkView">The source link of the tapped event.</param>
        internal LinkTappedEventArgs(LinkView? linkView)
        {
            // The link view may be null. The setter stays open so the same instance can be pointed
            // at another link.
            this.LinkView = linkView;
        }
    }
}
