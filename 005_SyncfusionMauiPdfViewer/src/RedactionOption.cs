namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the redaction options in the Syncfusion PDF Viewer.
    /// </summary>
    internal enum RedactionOption
    {
        /// <summary>
        /// Redacts text or shapes on the current page.
        /// </summary>
        CurrentPage,

        /// <summary>
        /// Redacts text or shapes on odd-numbered pages.
        /// </summary>
        OddPages,

        /// <summary>
        /// Redacts text or shapes on even-numbered pages.
        /// </summary>
        EvenPages,

        /// <summary>
        /// Redacts text or shapes on user-specified pages.
        /// </summary>
        SpecificPages,
    }
}
