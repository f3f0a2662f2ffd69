/*
 * Carries the result list from the document's Redact call to handlers of the redaction-applied
 * event.
 */
namespace Syncfusion.Maui.PdfViewer
{
    internal class RedactionAppliedEventArgs : EventArgs
    {
        internal List<Pdf.Redaction.PdfRedactionResult> PdfRedactionResults { get; }

        internal RedactionAppliedEventArgs(List<Pdf.Redaction.PdfRedactionResult> pdfRedactionResults)
        {
            PdfRedactionResults = pdfRedactionResults;
        }
    }
}
