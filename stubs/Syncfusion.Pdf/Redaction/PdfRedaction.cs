// Stands in for Syncfusion.Pdf.Redaction.PdfRedaction and PdfRedactionResult, with the redaction members of
// PdfLoadedPage (AddRedaction) and PdfLoadedDocument (Redact): an area of a page whose text is removed and which is
// covered by a box of its fill colour and its overlay drawing. Redact applies the areas added to the pages; the next save
// writes them (see PdfRedactionWriter).
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace Syncfusion.Pdf.Redaction
{
    public class PdfRedaction
    {
        /// <summary>
        /// An area of the page, in points from the top left of the page as shown.
        /// </summary>
        public PdfRedaction(RectangleF bounds)
        {
            this.Bounds = bounds;
            this.Appearance = new PdfTemplate(bounds.Width, bounds.Height);
        }

        public RectangleF Bounds { get; }

        /// <summary>
        /// The colour of the box that covers the area; a transparent one draws no box.
        /// </summary>
        public Syncfusion.Drawing.Color FillColor { get; init; } = Syncfusion.Drawing.Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// What is drawn over the box (an overlay text), from the area's top left.
        /// </summary>
        public PdfTemplate Appearance { get; }

        internal int PageIndex { get; set; } = -1;
    }

    /// <summary>
    /// A redaction that was applied: its page (counted from 1) and its area.
    /// </summary>
    public class PdfRedactionResult
    {
        internal PdfRedactionResult(int pageNumber, RectangleF redactionBounds)
        {
            this.PageNumber = pageNumber;
            this.RedactionBounds = redactionBounds;
        }

        public int PageNumber { get; }

        public RectangleF RedactionBounds { get; }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    using Syncfusion.Pdf.Redaction;

    public partial class PdfLoadedPage
    {
        /// <summary>
        /// The redactions added to the page and not yet applied.
        /// </summary>
        internal List<PdfRedaction> Redactions { get; } = new List<PdfRedaction>();

        public void AddRedaction(PdfRedaction redaction)
        {
            redaction.PageIndex = this.Index;
            this.Redactions.Add(redaction);
        }
    }

    public partial class PdfLoadedDocument
    {
        /// <summary>
        /// The redactions applied, which the next save writes into the pages.
        /// </summary>
        internal List<PdfRedaction> AppliedRedactions { get; } = new List<PdfRedaction>();

        /// <summary>
        /// Applies the redactions added to the pages: their text is removed and their boxes drawn when the document is
        /// saved.
        /// </summary>
        public List<PdfRedactionResult> Redact()
        {
            var results = new List<PdfRedactionResult>();
            foreach (PdfLoadedPage page in this.Pages.Created)
            {
                foreach (PdfRedaction redaction in page.Redactions)
                {
                    this.AppliedRedactions.Add(redaction);
                    results.Add(new PdfRedactionResult(page.Index + 1, redaction.Bounds));
                }

                page.Redactions.Clear();
            }

            return results;
        }

        private void WriteRedactions(PdfSharp.Pdf.PdfDocument document)
        {
            foreach (var page in this.AppliedRedactions.GroupBy(redaction => redaction.PageIndex))
            {
                PdfRedactionWriter.Write(this, document, page.Key, page.ToList());
            }
        }
    }
}
