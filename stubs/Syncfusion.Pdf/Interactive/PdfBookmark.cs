// Stands in for Syncfusion.Pdf.Interactive.PdfBookmarkBase, PdfBookmark, PdfDestination and PdfNamedDestination: the
// document outline (read by PdfPig) as a tree of bookmarks, each with the place it goes to.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Parsing;
using UglyToad.PdfPig.Outline;
using UglyToad.PdfPig.Outline.Destinations;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfBookmarkBase : IEnumerable<PdfBookmark>
    {
        private readonly List<PdfBookmark> m_children;

        internal PdfBookmarkBase(PdfLoadedDocument document, IEnumerable<BookmarkNode> children)
        {
            this.m_children = children.Select(child => new PdfBookmark(document, child)).ToList();
        }

        public int Count => this.m_children.Count;

        public PdfBookmark this[int index] => this.m_children[index];

        public IEnumerator<PdfBookmark> GetEnumerator() => this.m_children.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    public class PdfBookmark : PdfBookmarkBase
    {
        internal PdfBookmark(PdfLoadedDocument document, BookmarkNode node)
            : base(document, node.Children)
        {
            this.Title = node.Title;
            if (node is DocumentBookmarkNode target)
            {
                this.Destination = PdfDestination.Create(document, target.Destination);
            }
        }

        public string Title { get; }

        public PdfDestination? Destination { get; }

        /// <summary>
        /// Named destinations are resolved when the outline is read: the bookmark's <see cref="Destination"/> holds them.
        /// </summary>
        public PdfNamedDestination? NamedDestination { get; }
    }

    public class PdfNamedDestination
    {
        public PdfDestination? Destination { get; }
    }

    /// <summary>
    /// A page of the document and a point on it, in points from the top left of the unrotated page.
    /// </summary>
    public class PdfDestination
    {
        internal PdfDestination(PdfPageBase page, PointF location)
        {
            this.Page = page;
            this.Location = location;
        }

        public PdfPageBase Page { get; }

        public int PageIndex => this.Page.Index;

        public PointF Location { get; }

        /// <summary>
        /// The destination of an explicit PDF destination, at its left and top when it gives them; null when it names
        /// no page of the document.
        /// </summary>
        internal static PdfDestination? Create(PdfLoadedDocument document, ExplicitDestination? destination)
        {
            if (destination == null || destination.PageNumber < 1 || destination.PageNumber > document.PageCount)
            {
                return null;
            }

            PdfPageBase page = document.Pages[destination.PageNumber - 1];
            double left = destination.Coordinates.Left ?? page.CropBox.Left;
            double top = destination.Coordinates.Top ?? page.CropBox.Top;
            return new PdfDestination(page, new PointF((float)Math.Max(0, left - page.CropBox.Left), (float)Math.Max(0, page.CropBox.Top - top)));
        }
    }
}
