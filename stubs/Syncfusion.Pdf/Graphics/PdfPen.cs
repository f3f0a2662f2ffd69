// Stands in for Syncfusion.Pdf.Graphics.PdfPen: the colour and width lines are stroked with.
namespace Syncfusion.Pdf.Graphics
{
    public class PdfPen
    {
        public PdfPen(PdfBrush brush, float width)
        {
            this.Color = brush.FillColor;
            this.Width = width;
        }

        internal PdfColor Color { get; }

        internal float Width { get; }
    }
}
