// Stands in for Syncfusion.Pdf.Graphics.PdfStringFormat and its alignment and wrapping kinds: how text is laid out in
// a rectangle.
namespace Syncfusion.Pdf.Graphics
{
    public enum PdfTextAlignment
    {
        Left,
        Center,
        Right,
    }

    public enum PdfVerticalAlignment
    {
        Top,
    }

    public enum PdfWordWrapType
    {
        None,
    }

    public class PdfStringFormat
    {
        public PdfTextAlignment Alignment { get; set; }

        public PdfVerticalAlignment LineAlignment { get; set; }

        public PdfWordWrapType WordWrap { get; set; }
    }
}
