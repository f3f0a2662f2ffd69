// Stands in for Syncfusion.Pdf.Interactive.PdfInkAnnotation: a new freehand annotation (/Ink) of strokes, each a list
// of x, y pairs in PDF user space (y measured up from the bottom of the page).
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfInkAnnotation : PdfAnnotation
    {
        public PdfInkAnnotation()
            : base("Ink", RectangleF.Empty)
        {
        }

        public List<List<float>>? InkPointsCollection
        {
            get => this.InkPoints;
            set => this.Set(ref this.InkPoints, value);
        }

        /// <summary>
        /// The stroke width: the border's width.
        /// </summary>
        public float BorderLineWidth
        {
            get => this.Border.BorderLineWidth;
            set => this.Border.BorderLineWidth = value;
        }

        public int BorderWidth
        {
            get => this.Border.BorderWidth;
            set => this.Border.BorderWidth = value;
        }
    }
}
