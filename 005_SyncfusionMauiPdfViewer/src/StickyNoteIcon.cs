namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies the icon of a sticky note annotation.
    /// </summary>
    public enum StickyNoteIcon
    {
        /// <summary>
        /// Note icon.
        /// </summary>
        Note,

        /// <summary>
        /// Comment icon.
        /// </summary>
        Comment,

        /// <summary>
        /// Help icon.
        /// </summary>
        Help,

        /// <summary>
        /// Insert icon.
        /// </summary>
        Insert,

        /// <summary>
        /// Key icon.
        /// </summary>
        Key,

        /// <summary>
        /// New paragraph icon.
        /// </summary>
        NewParagraph,

        /// <summary>
        /// Paragraph icon.
        /// </summary>
        Paragraph,
    }
}
