// Stands in for Syncfusion.Pdf.Graphics.PdfBrushes: the named solid brushes the viewer draws with.
namespace Syncfusion.Pdf.Graphics
{
    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(new PdfColor(255, 0, 0, 0));
    }
}
