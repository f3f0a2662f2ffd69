using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents an interactive element that holds metadata for hit-testing.
    /// </summary>
    internal class InteractiveElement : SfView
    {
        /// <summary>
        /// Gets or sets the PDF bounds without zoom.
        /// </summary>
        internal Rect UnscaledBounds
        {
            // This value does not include the current zoom level, so it stays the same when the
            // view is zoomed.
            get; set;
        }

        /// <summary>
        /// Gets or sets the page number of the element.
        /// </summary>
        internal int PageNumber
        {
            get; set;
        }
    }
}
