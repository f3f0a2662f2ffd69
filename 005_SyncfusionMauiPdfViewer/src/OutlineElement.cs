using Microsoft.Maui.Graphics;
using Microsoft.VisualBasic;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System.Collections.Generic;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the result of a bookmark search operation.  
    /// </summary>
    public class OutlineElement
    {
        /// <summary>
        /// Holds the raw PDF bookmark source (lazy-loaded).
        /// </summary>
        private PdfBookmark? bookmark;

        /// <summary>
        /// Holds the list of child bookmarks (lazy-loaded).
        /// </summary>
        private IReadOnlyList<OutlineElement>? children;

        /// <summary>
        /// Gets the display title of the bookmark result.  
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// Gets the collection of child bookmarks nested under this result's bookmark.  
        /// </summary>
        public IReadOnlyList<OutlineElement>? Children
        {
            get
            {
                if (this.children == null && this.bookmark != null)
                {
                    this.children = new List<OutlineElement>();
                    // Children are built on first read and cached. Each child wraps its own
                    // bookmark, so deeper levels are created only when their Children is read.
                    foreach (PdfBookmark item in bookmark)
                    {
                        (this.children as List<OutlineElement>)!.Add(new OutlineElement(item));
                    }

                    return children;
                }

                // Returns null when no PdfBookmark was supplied, and an empty list when the
                // bookmark has no children.
                return this.children;
            }
        }

        /// <summary>
        /// Gets the page index where the bookmark and its text is located.
        /// </summary>
        internal int PageIndex { get; set; }

        /// <summary>
        /// Gets the vertical scroll offset to the paragraph top in the PDF page.
        /// </summary>
        internal PointF Destination { get; set; }

        /// <summary>
        /// Gets the associated PDF bookmark (for navigation).  
        /// </summary>
        internal PdfBookmark? Bookmark { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlineElement"/> class.  
        /// </summary>
        /// <param name="bookmark">The PDF bookmark.</param>
        internal OutlineElement(PdfBookmark bookmark)
        {
            this.bookmark = bookmark;
            this.Title = bookmark.Title;
            // A named destination takes precedence over the bookmark's direct destination.
            if (bookmark.NamedDestination != null && bookmark.NamedDestination.Destination != null)
            {
                var destination = bookmark.NamedDestination.Destination.Page;
                this.PageIndex = bookmark.NamedDestination.Destination.PageIndex;
                this.Destination = new PointF(bookmark.NamedDestination.Destination.Location.X, bookmark.NamedDestination.Destination.Location.Y);
            }
            else if (bookmark.Destination != null)
            {
                // With neither destination, PageIndex stays 0 and Destination stays at the default
                // point.
                var destination = bookmark.Destination.Page;
                this.PageIndex = bookmark.Destination.PageIndex;
                this.Destination = new PointF(bookmark.Destination.Location.X, bookmark.Destination.Location.Y);
            }
        }
    }
}
