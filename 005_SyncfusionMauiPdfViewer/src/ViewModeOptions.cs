/*
 * Builds a vertical two-item list on the shared Toolbar base and connects its taps to the viewer's
 * page layout. The constructor creates the item collection, styles the scrollable toolbar with the
 * viewer's colours, and adds one item per key with its glyph and localized label. It subscribes
 * the tap handler last. A tap sets PageLayoutMode, then UpdateSelection reads that mode back to
 * move the highlight. DisposeItem unsubscribes the handler before releasing the base toolbars.
 */
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop page layout drop-down of the primary toolbar: continuous pages or one page at a time.
    /// Choosing one applies it to the viewer and closes the drop-down.
    /// </summary>
    internal class ViewModeOptions : Toolbar
    {
        /// <summary>
        /// Each key is passed to AddListItem, used as the resource key for the label text, and
        /// compared with the tapped item's name, so changing a key affects all three.
        /// </summary>
        private const string ContinuousPageKey = "ContinuousPage";
        private const string PageByPageKey = "PageByPage";
        private readonly SfPdfViewer pdfViewer;

        internal ViewModeOptions(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "ViewModeOptions";
            Items = new ToolbarItemCollection(this);
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Orientation = ToolbarOrientation.Vertical;
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = pdfViewer.ViewModeOptionBackgroundColor;
            }

            double width = ToolbarConstants.ViewModeOptionsListViewWidth;
            // Each item's label takes the viewer's option text colour right after the item is
            // added.
            AddListItem(ContinuousPageKey, ToolbarMaterialFontName.ContinuousPage, SfPdfViewerResources.GetLocalizedString(ContinuousPageKey), width).IconNameLabel!.TextColor = pdfViewer.ViewModeOptionTextColor;
            AddListItem(PageByPageKey, ToolbarMaterialFontName.SinglePage, SfPdfViewerResources.GetLocalizedString(PageByPageKey), width).IconNameLabel!.TextColor = pdfViewer.ViewModeOptionTextColor;
            if (ScrollableToolbar != null)
            {
                // Subscribing after both items are added means the handler is attached only once
                // the list is complete.
                ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
            }
        }

        /// <summary>
        /// Highlights the choice that matches the viewer's page layout mode.
        /// </summary>
        internal void UpdateSelection()
        {
            // Single layout maps to the page-by-page key and every other mode to the continuous
            // key, so exactly one of the two items matches and is drawn in the pressed colour.
            UpdateListSelection(key => key == (pdfViewer.PageLayoutMode == PageLayoutMode.Single ? PageByPageKey : ContinuousPageKey), pdfViewer.ViewModeOptionPressedColor);
        }

        /// <summary>
        /// Releases the list's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                // The handler is detached before the toolbars are released, so no tap can reach
                // the viewer after release.
                ScrollableToolbar.Tapped -= ScrollableToolbar_Tapped;
            }

            ReleaseToolbars();
        }

        private void ScrollableToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            // A tap with no new item, or on an item whose name matches neither key, takes the else
            // branch and leaves the layout, the highlight and the drop-down unchanged.
            string? key = e.NewToolbarItem?.Name;
            if (key == ContinuousPageKey)
            {
                pdfViewer.PageLayoutMode = PageLayoutMode.Continuous;
            }
            else if (key == PageByPageKey)
            {
                pdfViewer.PageLayoutMode = PageLayoutMode.Single;
            }
            else
            {
                return;
            }

            // This call must come after the mode is set, because UpdateSelection reads
            // PageLayoutMode back from the viewer.
            UpdateSelection();
            pdfViewer.CloseViewModeListViewDesktop();
        }
    }
}
