namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies the annotation mode of the PDF viewer.
    /// </summary>
    public enum AnnotationMode
    {
        /// <summary>
        /// Specifies that the PDF viewer supports all basic annotations.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that the PDF viewer supports adding square annotations.
        /// </summary>
        Square,

        /// <summary>
        /// Specifies that the PDF viewer supports adding circle annotations.
        /// </summary>
        Circle,

        /// <summary>
        /// Specifies that the PDF viewer supports adding line annotations.
        /// </summary>
        Line,

        /// <summary>
        /// Specifies that the PDF viewer supports adding arrow annotations.
        /// </summary>
        Arrow,

        /// <summary>
        /// Specifies that the PDF viewer supports adding ink annotations.
        /// </summary>
        Ink,

        /// <summary>
        /// Specifies that the PDF viewer supports adding ink eraser for the ink annotations.
        /// </summary>
        InkEraser,

        /// <summary>
        /// Specifies that the PDF viewer supports adding highlight annotations.
        /// </summary>
        Highlight,

        /// <summary>
        /// Specifies that the PDF viewer supports adding underline annotations.
        /// </summary>
        Underline,

        /// <summary>
        /// Specifies that the PDF viewer supports adding strikeout annotations.
        /// </summary>
        StrikeOut,

        /// <summary>
        /// Specifies that the PDF viewer supports adding squiggly annotations.
        /// </summary>
        Squiggly,

        /// <summary>
        /// Specifies that the PDF viewer supports adding polyline annotations.
        /// </summary>
        Polyline,

        /// <summary>
        /// Specifies that the PDF viewer supports adding polygon annotations.
        /// </summary>
        Polygon,

        /// <summary>
        /// Specifies that the PDF viewer supports adding free text annotations.
        /// </summary>
        FreeText,

        /// <summary>
        /// Specifies that the PDF viewer supports adding signature annotations.
        /// </summary>
        Signature,

        /// <summary>
        /// Specifies that the PDF viewer supports adding stickynote annotation.
        /// </summary>
        StickyNote,

        /// <summary>
        /// Specifies that the PDF viewer supports adding stamp annotations.
        /// </summary>
        Stamp,
    }

    /// <summary>
    /// Specifies the line ending styles applicable to the start and end endpoints of line and arrow annotations.
    /// </summary>
    public enum LineEndingStyle
    {
        /// <summary>
        /// No decoration is rendered at the endpoint. The shape appears as a plain line segment.
        /// </summary>
        None,

        /// <summary>
        /// Renders an open (unfilled) arrowhead style, typical of traditional hand-drawn arrow tips.
        /// </summary>
        Open,
    }
}
