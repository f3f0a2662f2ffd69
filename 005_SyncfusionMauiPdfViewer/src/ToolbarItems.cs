namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Names of the annotation tools of the mobile bottom toolbar; each is both the toolbar item's name and
    /// the key its tap handler matches.
    /// </summary>
    internal static class ToolbarItems
    {
        internal const string TextMarkups = "TextMarkups";
        internal const string FreeText = "FreeText";
        internal const string Ink = "Ink";
        internal const string InkEraser = "InkEraser";
        internal const string Shapes = "Shapes";
        internal const string Stamps = "Stamps";
        internal const string Redaction = "Redaction";
        internal const string Signature = "Signature";
        internal const string StickyNote = "StickyNote";
    }
}
