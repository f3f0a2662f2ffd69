/*
 * Gives string keys for the stamp views' colours: the stamp list and its selected row, the
 * create-stamp button in its normal and long-pressed states, the tab headers and the border around
 * an editable stamp.
 */
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Keys of the viewer's theme resources (colours looked up by key in the application's resources);
    /// each key is the name of its field.
    /// </summary>
    internal static class SfPdfViewerThemeResource
    {
        /// <summary>
        /// Because each value comes from nameof, renaming a field also changes its key, and a theme
        /// dictionary still using the old key would no longer match.
        /// </summary>
        internal const string SfPdfViewerStampListViewBackgroundColor = nameof(SfPdfViewerStampListViewBackgroundColor);
        internal const string SfPdfViewerStampListViewTextColor = nameof(SfPdfViewerStampListViewTextColor);
        internal const string SfPdfViewerCreateStampButtonBackgroundColor = nameof(SfPdfViewerCreateStampButtonBackgroundColor);
        internal const string SfPdfViewerCreateStampButtonTextColor = nameof(SfPdfViewerCreateStampButtonTextColor);
        /// <summary>
        /// This key is separate from the button's normal background key above, so the pressed state
        /// can have its own colour.
        /// </summary>
        internal const string SfPdfViewerCreateStampButtonLongPressedBackgroundColor = nameof(SfPdfViewerCreateStampButtonLongPressedBackgroundColor);
        internal const string SfPdfViewerStampListViewSelectedItemBackgroundColor = nameof(SfPdfViewerStampListViewSelectedItemBackgroundColor);
        internal const string SfPdfViewerStampViewTabViewNormalTabTextColor = nameof(SfPdfViewerStampViewTabViewNormalTabTextColor);
        internal const string SfPdfViewerStampViewTabViewSelectedTabTextColor = nameof(SfPdfViewerStampViewTabViewSelectedTabTextColor);
        internal const string SfPdfViewerStampViewEditableStampSelectionBorderColor = nameof(SfPdfViewerStampViewEditableStampSelectionBorderColor);
    }
}
