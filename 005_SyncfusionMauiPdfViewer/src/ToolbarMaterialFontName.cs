namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Glyphs of the toolbar icons in the viewer's icon font (MauiMaterialAssets, the FontFamily the icons
    /// are drawn with). The codes are private-use characters of that font; the glyphs other views of the
    /// viewer already use (close, back, delete, edit, check) keep their codes here.
    /// </summary>
    internal static class ToolbarMaterialFontName
    {
        /// <summary>Glyph of annotation tools.</summary>
        internal const string Annotation = "\uE710";

        /// <summary>Glyph of redact an area.</summary>
        internal const string AreaRedact = "\uE711";

        /// <summary>Glyph of arrow shape.</summary>
        internal const string Arrow = "\uE712";

        /// <summary>Glyph of back arrow.</summary>
        internal const string BackIcon = "\uE72D";

        /// <summary>Glyph of outline (bookmarks).</summary>
        internal const string Bookmark = "\uE713";

        /// <summary>Glyph of circle shape.</summary>
        internal const string Circle = "\uE714";

        /// <summary>Glyph of apply (check in a circle).</summary>
        internal const string CircleCheck = "\uE78C";

        /// <summary>Glyph of close.</summary>
        internal const string Close = "\uE70B";

        /// <summary>Glyph of cloud-bordered polygon.</summary>
        internal const string Cloud = "\uE715";

        /// <summary>Glyph of comments.</summary>
        internal const string Comment = "\uE716";

        /// <summary>Glyph of continuous page layout.</summary>
        internal const string ContinuousPage = "\uE717";

        /// <summary>Glyph of delete.</summary>
        internal const string Delete = "\uE70F";

        /// <summary>Glyph of edit.</summary>
        internal const string Edit = "\uE756";

        /// <summary>Glyph of edit properties.</summary>
        internal const string EditProperties = "\uE718";

        /// <summary>Glyph of ink eraser.</summary>
        internal const string Eraser = "\uE719";

        /// <summary>Glyph of fit to page.</summary>
        internal const string FitToPage = "\uE71A";

        /// <summary>Glyph of fit to width.</summary>
        internal const string FitToWidth = "\uE71B";

        /// <summary>Glyph of free text.</summary>
        internal const string FreeText = "\uE71C";

        /// <summary>Glyph of highlight.</summary>
        internal const string Highlight = "\uE71D";

        /// <summary>Glyph of ink (freehand).</summary>
        internal const string Ink = "\uE71E";

        /// <summary>Glyph of previous.</summary>
        internal const string LeftArrow = "\uE71F";

        /// <summary>Glyph of line shape.</summary>
        internal const string Line = "\uE720";

        /// <summary>Glyph of more options.</summary>
        internal const string MoreOption = "\uE721";

        /// <summary>Glyph of next page.</summary>
        internal const string NextPage = "\uE722";

        /// <summary>Glyph of sticky note.</summary>
        internal const string Notes = "\uE723";

        /// <summary>Glyph of opacity.</summary>
        internal const string Opacity = "\uE725";

        /// <summary>Glyph of redaction (page edit).</summary>
        internal const string PageEdit = "\uE726";

        /// <summary>Glyph of redact pages.</summary>
        internal const string PageRedact = "\uE727";

        /// <summary>Glyph of page layout settings.</summary>
        internal const string PageSettings = "\uE728";

        /// <summary>Glyph of polygon shape.</summary>
        internal const string Polygon = "\uE72A";

        /// <summary>Glyph of polyline shape.</summary>
        internal const string Polyline = "\uE72B";

        /// <summary>Glyph of previous page.</summary>
        internal const string PreviousPage = "\uE72C";

        /// <summary>Glyph of print.</summary>
        internal const string Print = "\uE72D";

        /// <summary>Glyph of rectangle shape.</summary>
        internal const string Rectangle = "\uE72E";

        /// <summary>Glyph of redo.</summary>
        internal const string Redo = "\uE72F";

        /// <summary>Glyph of next.</summary>
        internal const string RightArrow = "\uE730";

        /// <summary>Glyph of search.</summary>
        internal const string Search = "\uE731";

        /// <summary>Glyph of shapes.</summary>
        internal const string Shape = "\uE732";

        /// <summary>Glyph of signature.</summary>
        internal const string Signature = "\uE733";

        /// <summary>Glyph of page by page layout.</summary>
        internal const string SinglePage = "\uE734";

        /// <summary>Glyph of squiggly underline.</summary>
        internal const string Squiggly = "\uE735";

        /// <summary>Glyph of stamp.</summary>
        internal const string Stamp = "\uE736";

        /// <summary>Glyph of sticky note icon.</summary>
        internal const string StickyNoteIcons = "\uE737";

        /// <summary>Glyph of stroke colour.</summary>
        internal const string StokeColor = "\uE738";

        /// <summary>Glyph of strikethrough.</summary>
        internal const string StrikeThrough = "\uE739";

        /// <summary>Glyph of text colour.</summary>
        internal const string TextColor = "\uE73A";

        /// <summary>Glyph of text fill colour.</summary>
        internal const string TextFillColor = "\uE73B";

        /// <summary>Glyph of text markups.</summary>
        internal const string TextMarkup = "\uE73C";

        /// <summary>Glyph of redact text.</summary>
        internal const string TextRedact = "\uE73D";

        /// <summary>Glyph of text size.</summary>
        internal const string TextSize = "\uE73E";

        /// <summary>Glyph of thickness.</summary>
        internal const string Thickness = "\uE73F";

        /// <summary>Glyph of page thumbnails.</summary>
        internal const string Thumbnail = "\uE740";

        /// <summary>Glyph of underline.</summary>
        internal const string Underline = "\uE741";

        /// <summary>Glyph of undo.</summary>
        internal const string Undo = "\uE742";

        /// <summary>Glyph of zoom mode.</summary>
        internal const string ZoomMode = "\uE743";
    }
}
