// Stands in for Syncfusion.Pdf.Interactive.PdfSquareAnnotation and PdfCircleAnnotation: new rectangle and ellipse
// annotations (/Square, /Circle) of the given bounds.
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Interactive
{
    public class PdfSquareAnnotation : PdfAnnotation
    {
        public PdfSquareAnnotation(RectangleF rectangle)
            : base("Square", rectangle)
        {
        }
    }

    public class PdfCircleAnnotation : PdfAnnotation
    {
        public PdfCircleAnnotation(RectangleF rectangle)
            : base("Circle", rectangle)
        {
        }
    }
}
