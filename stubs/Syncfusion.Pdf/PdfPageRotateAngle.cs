// Stands in for Syncfusion.Pdf.PdfPageRotateAngle: a page's rotation (PDF's /Rotate), clockwise in quarter turns.
namespace Syncfusion.Pdf
{
    public enum PdfPageRotateAngle
    {
        RotateAngle0 = 0,
        RotateAngle90 = 1,
        RotateAngle180 = 2,
        RotateAngle270 = 3,
    }
}
