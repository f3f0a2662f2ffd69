// Stands in for Syncfusion.Pdf.Interactive.PdfFormFieldVisibility: whether a field's widgets are shown (the Hidden
// annotation flag of the widgets).
namespace Syncfusion.Pdf.Interactive
{
    public enum PdfFormFieldVisibility
    {
        Visible,
        Hidden,
    }
}
