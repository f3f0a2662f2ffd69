using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for the print document completed event.
    /// </summary>
    public class PrintDocumentCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the status of the document when printing action is completed.
        /// </summary>
        public PrintStatus Status { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintDocumentCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="status">The print status of the document.</param>
        internal PrintDocumentCompletedEventArgs(PrintStatus status)
        {
            // The status is fixed at construction, so handlers can read it but never change it.
            Status = status;
        }
    }
}
