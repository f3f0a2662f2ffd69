namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The side of the selected text the context menu is placed on.
    /// </summary>
    internal enum BoundPosition
    {
        Left,

        Top,

        Right,

        Bottom,
    }
}
