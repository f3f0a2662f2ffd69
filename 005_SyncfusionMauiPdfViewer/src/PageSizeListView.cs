/*
 * Builds a vertical list of zoom choices, fit to page, fit to width and fixed percentages, where
 * each item's name is a key that later decides what a tap does. A tap reads the tapped item's
 * name: the two fit keys set the viewer's zoom mode, and any other key that parses as an integer
 * sets the zoom factor to that value over 100. The selection is then refreshed and the drop-down
 * closed. DisposeItem unhooks the tap handler before releasing the toolbars.
 */
using System.Collections.Generic;
using System.Globalization;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop zoom drop-down of the primary toolbar: fit to page, fit to width and zoom percentages.
    /// Choosing one applies it to the viewer and closes the drop-down.
    /// </summary>
    internal class PageSizeListView : Toolbar
    {
        private const string FitToPageKey = "FitToPage";
        private const string FitToWidthKey = "FitToWidth";
        private static readonly int[] ZoomPercentages = { 50, 75, 100, 125, 150, 200, 400 };
        private readonly SfPdfViewer pdfViewer;

        internal PageSizeListView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "PageSizeListView";
            Items = new ToolbarItemCollection(this);
            // When ScrollableToolbar is null the list keeps its default orientation and
            // background, and the tap handler is never attached.
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Orientation = ToolbarOrientation.Vertical;
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = pdfViewer.PageSizeListViewBackgroundColor;
            }

            double width = ToolbarConstants.ListViewWidthDesktop;
            AddListItem(FitToPageKey, ToolbarMaterialFontName.FitToPage, SfPdfViewerResources.GetLocalizedString(FitToPageKey), width).IconNameLabel!.TextColor = pdfViewer.PageSizeListViewTextColor;
            AddListItem(FitToWidthKey, ToolbarMaterialFontName.FitToWidth, SfPdfViewerResources.GetLocalizedString(FitToWidthKey), width).IconNameLabel!.TextColor = pdfViewer.PageSizeListViewTextColor;
            foreach (int percentage in ZoomPercentages)
            {
                // Invariant culture keeps each key parseable by the invariant TryParse calls
                // below; 125 gives the key "125" and the text "125%".
                AddListItem(percentage.ToString(CultureInfo.InvariantCulture), string.Empty, percentage.ToString(CultureInfo.InvariantCulture) + "%", width).IconNameLabel!.TextColor = pdfViewer.PageSizeListViewTextColor;
            }

            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
            }
        }

        /// <summary>
        /// Highlights the choice that matches the viewer's zoom mode, or else its zoom factor.
        /// </summary>
        internal void UpdateSelection()
        {
            UpdateListSelection(IsSelected, pdfViewer.PageSizeListViewPressedColor);
        }

        /// <summary>
        /// Releases the list's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= ScrollableToolbar_Tapped;
            }

            ReleaseToolbars();
        }

        /// <summary>
        /// A percentage counts as selected only when neither fit mode is set and the zoom factor is
        /// within half a percent of it: a factor of 1.254 gives 125.4, within 0.5 of 125.
        /// </summary>
        private bool IsSelected(string key)
        {
            return key switch
            {
                FitToPageKey => pdfViewer.ZoomMode == ZoomMode.FitToPage,
                FitToWidthKey => pdfViewer.ZoomMode == ZoomMode.FitToWidth,
                _ => pdfViewer.ZoomMode != ZoomMode.FitToPage && pdfViewer.ZoomMode != ZoomMode.FitToWidth
                    && int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out int percentage)
                    && System.Math.Abs(pdfViewer.ZoomFactor * 100 - percentage) < 0.5,
            };
        }

        private void ScrollableToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            string? key = e.NewToolbarItem?.Name;
            // A tap with no new item, or on an item without a name, changes nothing and leaves the
            // drop-down open.
            if (key == null)
            {
                return;
            }

            if (key == FitToPageKey)
            {
                pdfViewer.ZoomMode = ZoomMode.FitToPage;
            }
            else if (key == FitToWidthKey)
            {
                pdfViewer.ZoomMode = ZoomMode.FitToWidth;
            }
            else if (int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out int percentage))
            {
                // The double divisor avoids integer division, so 125 gives 1.25 rather than 1.
                pdfViewer.ZoomFactor = percentage / 100d;
            }

            // A key that matches no case still refreshes the selection and closes the drop-down.
            UpdateSelection();
            pdfViewer.ClosePageSizeDrowdown();
        }
    }
}
