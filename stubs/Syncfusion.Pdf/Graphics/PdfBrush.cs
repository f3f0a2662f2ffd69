// Stands in for Syncfusion.Pdf.Graphics.PdfBrush and PdfSolidBrush: the colour text is filled with.
namespace Syncfusion.Pdf.Graphics
{
    public abstract class PdfBrush
    {
        internal abstract PdfColor FillColor { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color)
        {
            this.Color = color;
        }

        public PdfSolidBrush(Syncfusion.Drawing.Color color)
            : this(new PdfColor(color))
        {
        }

        public PdfColor Color { get; }

        internal override PdfColor FillColor => this.Color;
    }
}
