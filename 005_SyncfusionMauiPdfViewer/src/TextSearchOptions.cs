namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// How text is matched when searching.
    /// </summary>
    [Flags]
    public enum TextSearchOptions
    {
        /// <summary>
        /// Letters match in either case.
        /// </summary>
        None = 0,

        /// <summary>
        /// Letters match only in the same case.
        /// </summary>
        CaseSensitive = 1,

        /// <summary>
        /// The same as <see cref="CaseSensitive"/>.
        /// </summary>
        MatchCase = CaseSensitive,
    }
}
