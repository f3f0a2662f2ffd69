// Stands in for Syncfusion.Pdf.Interactive.PdfTextMarkupAnnotation and PdfTextMarkupAnnotationType: a new highlight,
// underline, strikeout or squiggly mark over text lines, one rectangle per line (points from the top left of the
// unrotated page), written as PDF quadrilaterals (/QuadPoints).
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Interactive
{
    public enum PdfTextMarkupAnnotationType
    {
        Highlight,
        Underline,
        StrikeOut,
        Squiggly,
    }

    public class PdfTextMarkupAnnotation : PdfAnnotation
    {
        public PdfTextMarkupAnnotation()
            : base("Highlight", RectangleF.Empty)
        {
        }

        public List<RectangleF>? BoundsCollection
        {
            get => this.MarkupBounds;
            set => this.Set(ref this.MarkupBounds, value);
        }

        public PdfTextMarkupAnnotationType TextMarkupAnnotationType
        {
            get => this.MarkupType;
            set => this.Set(ref this.MarkupType, value);
        }

        /// <summary>
        /// The colour the mark is drawn in: the annotation's colour.
        /// </summary>
        public PdfColor TextMarkupColor
        {
            get => this.Color;
            set => this.Color = value;
        }
    }
}
