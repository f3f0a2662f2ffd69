using System;
using System.Collections.Generic;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Holds parameters for the event raised when an ink session ends.
    /// </summary>
    internal class InkSessionEndedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the page index of the unconfirmed ink annotation.
        /// </summary>
        internal int PageNumberToSkip { get; set; }

        /// <summary>
        /// Gets or sets the collection of unconfirmed ink annotations.
        /// </summary>
        internal List<InkAnnotation> UnconfirmedInks { get; set; }

        /// <summary>
        /// Initializes the new instance of the <see cref="InkSessionEndedEventArgs"/> class.
        /// </summary>
        /// <param name="unconfirmedInks">Represents the ink annotation which needs confirmation.</param>
        /// <param name="pageNumberToSkip">Represents the page number of the ink annotation.</param>
        public InkSessionEndedEventArgs(List<InkAnnotation> unconfirmedInks, int pageNumberToSkip)
        {
            // The list is stored by reference, not copied, so handlers see the same List instance
            // the raiser holds, including any later change to it.
            this.UnconfirmedInks = unconfirmedInks;
            this.PageNumberToSkip = pageNumberToSkip;
        }
    }
}
