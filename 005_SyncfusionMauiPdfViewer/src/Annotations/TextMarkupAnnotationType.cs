namespace Syncfusion.Maui.PdfViewer.Annotations
{
    /// <summary>
    /// Represents the supported text markup annotation types in the Syncfusion PDF Viewer.
    /// </summary>
    internal enum TextMarkupAnnotationType
    {
        /// <summary>
        /// Represents a highlight annotation type, which marks text with a highlighted background.
        /// </summary>
        Highlight,

        /// <summary>
        /// Represents an underline annotation type, which shows a line under the annotated text.
        /// </summary>
        Underline,

        /// <summary>
        /// Represents a squiggly annotation type, which draws a squiggly underline under the annotated text.
        /// </summary>
        Squiggly,

        /// <summary>
        /// Represents a strike through annotation type, which draws a line through the middle of the annotated text.
        /// </summary>
        StrikeOut,
    }
}
