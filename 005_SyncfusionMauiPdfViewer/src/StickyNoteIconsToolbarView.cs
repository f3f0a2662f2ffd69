/*
 * Builds a toolbar with one button for each StickyNoteIcon value, each item named after its enum
 * value. A tap parses that name back into the icon. The icon goes to the selected sticky note if
 * there is one, or else to the sticky note settings used for notes added later. The tapped button
 * is then marked pressed and the toolbar hides. DisposeItem unhooks the tap handler before the
 * toolbars are released.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The mobile toolbar of sticky note icons, opened from the sticky note edit toolbar: choosing an icon
    /// gives it to the selected sticky note, or to the next sticky notes added.
    /// </summary>
    internal class StickyNoteIconsToolbarView : Toolbar
    {
        private readonly SfPdfViewer pdfViewer;

        internal StickyNoteIconsToolbarView(SfPdfViewer pdfViewer)
        {
            this.pdfViewer = pdfViewer;
            Name = "StickyNoteIconsToolbar";
            Items = new ToolbarItemCollection(this);
            // Each button is added both to the scrollable toolbar, which receives the taps, and to
            // Items. In both places it is named with the bare enum name.
            foreach (StickyNoteIcon icon in Enum.GetValues<StickyNoteIcon>())
            {
                string key = icon.ToString();
                var view = new ToolbarButtonIcon(ToolbarMaterialFontName.StickyNoteIcons) { Margin = new Thickness(4, 12, 4, 12) };
                view.AutomationId = Name + key;
                SemanticProperties.SetDescription(view, view.AutomationId);
                string tooltip = SfPdfViewerResources.GetLocalizedString(key);
                // When the icon has no localized text, the tooltip falls back to the enum name,
                // such as "Comment".
                ScrollableToolbar?.Items?.Add(new SfToolbarItem { View = view, Name = key, ToolTipText = string.IsNullOrEmpty(tooltip) ? key : tooltip });
                Items.AddExistingItem(new ToolbarItem(view, key));
            }

            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
                ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
            }
        }

        /// <summary>
        /// Releases the toolbar's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= ScrollableToolbar_Tapped;
            }

            ReleaseToolbars();
        }

        private void ScrollableToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            // A tap with no new item, or on an item whose name is not an icon, changes nothing.
            if (!Enum.TryParse(e.NewToolbarItem?.Name, out StickyNoteIcon icon))
            {
                return;
            }

            // A selected sticky note takes precedence, so the default for new notes stays as it
            // was.
            if (pdfViewer.SelectedAnnotation is StickyNoteAnnotation stickyNote)
            {
                stickyNote.Icon = icon;
            }
            else
            {
                pdfViewer.AnnotationSettings.StickyNote.Icon = icon;
            }

            // Only the item whose key equals the icon name passes the test. Tapping "Key", for
            // example, highlights just that button with the pressed colour.
            UpdateListSelection(key => key == icon.ToString(), pdfViewer.MobileToolbarIconIsPressedColor);
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.IsVisible = false;
            }
        }
    }
}
