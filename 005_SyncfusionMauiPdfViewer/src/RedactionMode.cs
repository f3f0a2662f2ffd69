namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// RedactionMode holds the redaction type supported in Redaction.
    /// </summary>
    public enum RedactionMode
    {
        /// <summary>
        /// Specifies that the redaction is not activated in PdfViewer.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that the redact option in the text search toolbar is selected in the PdfViewer.
        /// </summary>
        Text,

        /// <summary>
        /// Specifies that the redact option in the draw rectangle toolbar is selected in the PdfViewer.
        /// </summary>
        Rect,
    }
}
