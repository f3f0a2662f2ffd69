// Stands in for Syncfusion.Pdf.Interactive.PdfLineAnnotation, PdfPolyLineAnnotation, PdfPolygonAnnotation and
// PdfLineEndingStyle: new line, polyline and polygon annotations. Their points are x, y pairs in PDF user space (y
// measured up from the bottom of the page).
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Interactive
{
    public enum PdfLineEndingStyle
    {
        None,
        OpenArrow,
    }

    public class PdfLineAnnotation : PdfAnnotation
    {
        public PdfLineAnnotation(RectangleF rectangle)
            : base("Line", rectangle)
        {
        }

        /// <summary>
        /// The start and end points: x1, y1, x2, y2.
        /// </summary>
        public int[]? LinePoints
        {
            get => this.Points;
            set => this.Set(ref this.Points, value);
        }

        public PdfLineEndingStyle EndLineStyle
        {
            get => this.LineEnding;
            set => this.Set(ref this.LineEnding, value);
        }

        public PdfAnnotationBorder lineBorder => this.Border;
    }

    public class PdfPolyLineAnnotation : PdfAnnotation
    {
        public PdfPolyLineAnnotation(int[] points, string text)
            : base("PolyLine", RectangleF.Empty)
        {
            this.Points = points;
            this.Text = text;
        }

        public int[]? PolylinePoints
        {
            get => this.Points;
            set => this.Set(ref this.Points, value);
        }
    }

    public class PdfPolygonAnnotation : PdfAnnotation
    {
        public PdfPolygonAnnotation(int[] points, string text)
            : base("Polygon", RectangleF.Empty)
        {
            this.Points = points;
            this.Text = text;
        }

        public int[]? PolygonPoints
        {
            get => this.Points;
            set => this.Set(ref this.Points, value);
        }
    }
}
