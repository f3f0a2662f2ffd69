/*
 * Shows a drop-down with two tappable entries, one for standard stamps and one for custom stamps,
 * separated by a one-unit line. Tapping an entry hides the menu and opens the matching stamp list.
 * Both lists are made together the first time either is needed, and they are kept on the viewer
 * and added to its children. Each show hides the other list, so at most one list is visible. The
 * shown list takes the menu's margin and two thirds of the viewer's height.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The menu of the stamp button of the desktop annotation toolbar: it opens the list of standard stamps
    /// or the list of custom stamps under itself.
    /// </summary>
    internal class StampContextMenu : MoreOptionToolbarLayout
    {
        private readonly SfPdfViewer pdfViewer;
        /// <summary>
        /// Both stamp lists are built from this one instance, so they share the same standard and
        /// custom stamp collections.
        /// </summary>
        private readonly StampsData stampsData = new StampsData();

        internal StampContextMenu(SfPdfViewer pdfViewer)
        {
            this.pdfViewer = pdfViewer;
            AutomationId = "StampContextMenu";
            WidthRequest = LiquidGlassConstants.DesktopDropDownWidth;
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            BackgroundColor = pdfViewer.StampContextMenuBackgroundColor;
            var items = new VerticalStackLayout();
            items.Children.Add(CreateItem("StandardStamps", ShowStandardStamps));
            items.Children.Add(new BoxView { HeightRequest = 1, Color = pdfViewer.StampContextMenuSeparatorColor });
            items.Children.Add(CreateItem("CustomStamps", ShowCustomStamps));
            Content = items;
        }

        /// <summary>
        /// Releases the menu's content.
        /// </summary>
        internal void DisposeItem()
        {
            Content = null;
        }

        /// <summary>
        /// Each entry's text comes from the localized resource under the key, and the key is also
        /// appended to the menu's AutomationId.
        /// </summary>
        private View CreateItem(string key, System.Action action)
        {
            var label = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString(key),
                FontSize = 14,
                Padding = new Thickness(16, 12, 16, 12),
                TextColor = pdfViewer.ToolbarDesktopTextColor,
                AutomationId = AutomationId + key,
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // The menu closes on either choice before the list opens, so it never overlaps the
                // list that takes its place.
                IsVisible = false;
                action();
            };
            label.GestureRecognizers.Add(tap);
            return label;
        }

        /// <summary>
        /// Both lists are created even when only one is asked for, because each Show method sets
        /// the other list's IsVisible, which would fail on a null list.
        /// </summary>
        private void EnsureLists()
        {
            if (pdfViewer.StandardStampListView == null)
            {
                pdfViewer.StandardStampListView = new StampListView(pdfViewer, stampsData) { IsVisible = false, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
                pdfViewer.Children.Add(pdfViewer.StandardStampListView);
            }

            if (pdfViewer.CustomStampListView == null)
            {
                pdfViewer.CustomStampListView = new CustomStampListView(pdfViewer, stampsData) { IsVisible = false, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
                pdfViewer.Children.Add(pdfViewer.CustomStampListView);
            }
        }

        private void ShowStandardStamps()
        {
            EnsureLists();
            pdfViewer.CustomStampListView.IsVisible = false;
            // Both lists are placed at Start on both axes, so copying the menu's margin opens the
            // list where the menu was; a viewer 900 units high gives a list 600 high.
            pdfViewer.StandardStampListView.Margin = Margin;
            pdfViewer.StandardStampListView.HeightRequest = pdfViewer.Bounds.Height / 1.5;
            pdfViewer.StandardStampListView.IsVisible = true;
        }

        private void ShowCustomStamps()
        {
            EnsureLists();
            pdfViewer.StandardStampListView.IsVisible = false;
            pdfViewer.CustomStampListView.Margin = Margin;
            pdfViewer.CustomStampListView.HeightRequest = pdfViewer.Bounds.Height / 1.5;
            pdfViewer.CustomStampListView.IsVisible = true;
        }
    }
}
