/*
 * Builds the desktop drop-down of file operations: a single label that, when tapped, hides the
 * drop-down and then asks the viewer to print the document.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop list of file operations of the primary toolbar: printing the document.
    /// </summary>
    internal class FileOperationListView : MoreOptionToolbarLayout
    {
        internal FileOperationListView(SfPdfViewer pdfViewer)
        {
            AutomationId = "FileOperationListView";
            WidthRequest = ToolbarConstants.ListViewWidthDesktop;
            // Start alignment on both axes keeps the list at its fixed desktop width and its own
            // height instead of stretching over its host.
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            var print = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("Print"),
                FontSize = 14,
                Padding = new Thickness(16, 12, 16, 12),
                TextColor = pdfViewer.ToolbarDesktopTextColor,
                AutomationId = "FileOperationListViewPrint",
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // The list is hidden before printing is asked for, so it is already closed when
                // printing begins.
                IsVisible = false;
                pdfViewer.PrintDocument();
            };
            print.GestureRecognizers.Add(tap);
            Content = print;
        }
    }
}
