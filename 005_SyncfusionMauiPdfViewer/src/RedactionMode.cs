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

        /// <summary>
        /// The state <see cref="None"/>: redaction is not activated, the viewer only views.
        /// </summary>
        View = None,

        /// <summary>
        /// The state <see cref="None"/>: no redaction tool is selected, so taps create annotations or selections.
        /// </summary>
        Create = None,

        /// <summary>
        /// The state <see cref="Rect"/>: the area (draw rectangle) tool is selected.
        /// </summary>
        Area = Rect,

        /// <summary>
        /// The state <see cref="Rect"/>: the draw rectangle tool item is selected.
        /// </summary>
        ToolItem = Rect,
    }
}
