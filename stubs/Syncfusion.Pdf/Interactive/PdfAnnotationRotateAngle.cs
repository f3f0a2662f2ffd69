// Stands in for Syncfusion.Pdf.Interactive.PdfAnnotationRotateAngle: the quarter turn by which a stamp's or free
// text's appearance is turned so that it stands upright on a rotated page. A page's rotation converts to it.
namespace Syncfusion.Pdf.Interactive
{
    public readonly struct PdfAnnotationRotateAngle
    {
        private PdfAnnotationRotateAngle(int degrees)
        {
            this.Degrees = degrees;
        }

        public static PdfAnnotationRotateAngle Normal => new PdfAnnotationRotateAngle(0);

        public static PdfAnnotationRotateAngle RotateAngle90 => new PdfAnnotationRotateAngle(90);

        public static PdfAnnotationRotateAngle RotateAngle180 => new PdfAnnotationRotateAngle(180);

        public static PdfAnnotationRotateAngle RotateAngle270 => new PdfAnnotationRotateAngle(270);

        internal int Degrees { get; }

        public static implicit operator PdfAnnotationRotateAngle(PdfPageRotateAngle angle)
        {
            return new PdfAnnotationRotateAngle((int)angle * 90);
        }
    }
}
