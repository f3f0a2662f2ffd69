namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Specifies how pages are laid out in the viewer.
    /// </summary>
    public enum PageLayoutMode
    {
        /// <summary>
        /// Pages are shown in a continuous scroll.
        /// </summary>
        Continuous,

        /// <summary>
        /// One page is shown at a time.
        /// </summary>
        Single,

        /// <summary>
        /// The state <see cref="Continuous"/>: pages are paged through by scrolling.
        /// </summary>
        Paging = Continuous,
    }

    /// <summary>
    /// Specifies the zoom mode of the viewer.
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// The default zoom.
        /// </summary>
        Default,

        /// <summary>
        /// Pages are fitted to the width of the viewer.
        /// </summary>
        FitToWidth,

        /// <summary>
        /// Whole pages are fitted in the viewer.
        /// </summary>
        FitToPage,

        /// <summary>
        /// The state <see cref="Default"/>: no zoom mode adjusts the viewport.
        /// </summary>
        None = Default,
    }

    /// <summary>
    /// Specifies the input allowed on touch screens.
    /// </summary>
    public enum TouchScreenInputMode
    {
        /// <summary>
        /// Both finger and stylus input are accepted.
        /// </summary>
        FingerAndStylus,

        /// <summary>
        /// Only stylus input is accepted.
        /// </summary>
        Stylus,
    }
}
