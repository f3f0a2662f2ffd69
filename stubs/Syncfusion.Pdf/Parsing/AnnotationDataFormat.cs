// Stands in for Syncfusion.Pdf.Parsing.AnnotationDataFormat: the formats annotations are imported from and exported to.
namespace Syncfusion.Pdf.Parsing
{
    public enum AnnotationDataFormat
    {
        Json,
        Xfdf,
    }
}
