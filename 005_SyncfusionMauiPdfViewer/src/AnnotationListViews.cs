/*
 * Four vertical drop-down lists for the desktop annotation toolbars: text markup tools, shape
 * tools, free text font sizes and sticky note icons. Each list builds its items from a fixed set
 * of keys, and its tap handler maps the tapped item's Name back to an annotation mode or a value.
 * All four call the shared InitializeList to turn the scrollable toolbar vertical, colour it and
 * hook their tap handler; their DisposeItem unhooks that same handler before releasing the
 * toolbars. The markup and shape lists switch the viewer's AnnotationMode, while the font size and
 * icon lists change the selected annotation of the matching kind, or else the settings for the
 * next one, and then close the list.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The drop-down list of the text markup tools of the desktop annotation toolbar: choosing a tool starts it.
    /// </summary>
    internal class TextMarkupAnnotationListView : Toolbar
    {
        private readonly SfPdfViewer pdfViewer;

        internal TextMarkupAnnotationListView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "TextMarkupListView";
            Items = new ToolbarItemCollection(this);
            // InitializeList runs before any item is added; when ScrollableToolbar is null it does
            // nothing, so no tap handler is attached and tapping an item has no effect.
            InitializeList(this, pdfViewer.TextMarkupAnnotationListViewBackgroundColor, OnTapped);
            double width = LiquidGlassConstants.DesktopTextMarkupDropDownWidth;
            // ModeOf matches these same strings against the tapped item's Name, so a key added
            // here needs a matching case there, or its tap maps to None and is ignored.
            foreach (var (key, icon) in new[] { ("Highlight", ToolbarMaterialFontName.Highlight), ("Underline", ToolbarMaterialFontName.Underline), ("Strikeout", ToolbarMaterialFontName.StrikeThrough), ("Squiggly", ToolbarMaterialFontName.Squiggly) })
            {
                AddListItem(key, icon, SfPdfViewerResources.GetLocalizedString(key), width).IconNameLabel!.TextColor = pdfViewer.TextMarkupAnnotationListViewTextColor;
            }
        }

        /// <summary>
        /// Gets the annotation mode of a text markup item.
        /// </summary>
        internal static AnnotationMode ModeOf(string key) => key switch
        {
            "Highlight" => AnnotationMode.Highlight,
            "Underline" => AnnotationMode.Underline,
            "Strikeout" => AnnotationMode.StrikeOut,
            "Squiggly" => AnnotationMode.Squiggly,
            _ => AnnotationMode.None,
        };

        /// <summary>
        /// Makes a toolbar a vertical list with the given background and tap handler.
        /// </summary>
        internal static void InitializeList(Toolbar list, Color background, EventHandler<ToolbarTappedEventArgs> tapped)
        {
            // Everything, the tap subscription included, hangs on the scrollable toolbar existing;
            // without it the list is neither vertical nor responsive.
            if (list.ScrollableToolbar != null)
            {
                list.ScrollableToolbar.Orientation = ToolbarOrientation.Vertical;
                list.ScrollableToolbar.AutomationId = list.Name;
                list.ScrollableToolbar.Background = background;
                // The handler is subscribed as a method group, so DisposeItem can remove it by
                // passing the same method.
                list.ScrollableToolbar.Tapped += tapped;
            }
        }

        /// <summary>
        /// Releases the list's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= OnTapped;
            }

            ReleaseToolbars();
        }

        private void OnTapped(object? sender, ToolbarTappedEventArgs e)
        {
            // A missing item or name becomes an empty string, which ModeOf maps to None.
            var mode = ModeOf(e.NewToolbarItem?.Name ?? string.Empty);
            if (mode == AnnotationMode.None)
            {
                return;
            }

            // The dialog is hidden before the mode changes, so picking a tool closes the
            // drop-down.
            pdfViewer.HideTextMarkupAnnotationDialog();
            pdfViewer.AnnotationMode = mode;
        }
    }

    /// <summary>
    /// The drop-down list of the shape tools of the desktop annotation toolbar: choosing a shape starts drawing it.
    /// </summary>
    internal class ShapeAnnotationListView : Toolbar
    {
        private readonly SfPdfViewer pdfViewer;

        internal ShapeAnnotationListView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "ShapeListView";
            Items = new ToolbarItemCollection(this);
            TextMarkupAnnotationListView.InitializeList(this, pdfViewer.ShapeAnnotationListViewBackgroundColor, OnTapped);
            // Shapes use the general drop-down width, not the narrower text markup one.
            double width = LiquidGlassConstants.DesktopDropDownWidth;
            // "Cloud" has no annotation mode of its own; ModeOf maps it to Polygon, and OnTapped
            // tells the two apart by key.
            foreach (var (key, icon) in new[]
            {
                ("Square", ToolbarMaterialFontName.Rectangle), ("Circle", ToolbarMaterialFontName.Circle), ("Line", ToolbarMaterialFontName.Line),
                ("Arrow", ToolbarMaterialFontName.Arrow), ("Polygon", ToolbarMaterialFontName.Polygon), ("Cloud", ToolbarMaterialFontName.Cloud),
                ("Polyline", ToolbarMaterialFontName.Polyline),
            })
            {
                AddListItem(key, icon, SfPdfViewerResources.GetLocalizedString(key), width).IconNameLabel!.TextColor = pdfViewer.ShapeAnnotationListViewTextColor;
            }
        }

        /// <summary>
        /// Gets the annotation mode of a shape item; the cloud is a polygon with a cloudy border.
        /// </summary>
        internal static AnnotationMode ModeOf(string key) => key switch
        {
            "Square" => AnnotationMode.Square,
            "Circle" => AnnotationMode.Circle,
            "Line" => AnnotationMode.Line,
            "Arrow" => AnnotationMode.Arrow,
            "Polygon" or "Cloud" => AnnotationMode.Polygon,
            "Polyline" => AnnotationMode.Polyline,
            _ => AnnotationMode.None,
        };

        /// <summary>
        /// Clears the highlight left on the items by an earlier choice.
        /// </summary>
        internal void DisappearHighlight()
        {
            // A predicate that is false for every key, with no pressed colour, leaves no item
            // marked as chosen.
            UpdateListSelection(key => false, null);
        }

        /// <summary>
        /// Releases the list's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= OnTapped;
            }

            ReleaseToolbars();
        }

        private void OnTapped(object? sender, ToolbarTappedEventArgs e)
        {
            string key = e.NewToolbarItem?.Name ?? string.Empty;
            var mode = ModeOf(key);
            if (mode == AnnotationMode.None)
            {
                return;
            }

            // Polygon and Cloud share the Polygon settings, so the border style is reset on every
            // polygon choice. Tapping "Cloud" sets Cloudy, and a later "Polygon" sets Solid again,
            // so an earlier cloud choice does not carry over.
            if (mode == AnnotationMode.Polygon)
            {
                pdfViewer.AnnotationSettings.Polygon.BorderStyle = key == "Cloud" ? BorderStyle.Cloudy : BorderStyle.Solid;
            }

            pdfViewer.HideShapeAnnotationDialog();
            pdfViewer.AnnotationMode = mode;
        }
    }

    /// <summary>
    /// The drop-down list of font sizes of the desktop free text toolbar.
    /// </summary>
    internal class FontSizeListView : Toolbar
    {
        /// <summary>
        /// Each size becomes an item whose Name is the invariant digits and whose label adds "px".
        /// For example, 24 gives Name "24" and label "24px", and OnTapped parses the Name back with
        /// the same culture.
        /// </summary>
        private static readonly int[] FontSizes = { 8, 10, 12, 14, 16, 18, 20, 24, 28, 32, 36, 48, 72 };
        private readonly SfPdfViewer pdfViewer;

        internal FontSizeListView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "FontSizeListView";
            Items = new ToolbarItemCollection(this);
            TextMarkupAnnotationListView.InitializeList(this, pdfViewer.TextMarkupAnnotationListViewBackgroundColor, OnTapped);
            foreach (int size in FontSizes)
            {
                string text = size.ToString(CultureInfo.InvariantCulture);
                AddListItem(text, string.Empty, text + "px", LiquidGlassConstants.DesktopFontSizeDropDownWidth).IconNameLabel!.TextColor = pdfViewer.TextMarkupAnnotationListViewTextColor;
            }
        }

        /// <summary>
        /// Releases the list's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= OnTapped;
            }

            ReleaseToolbars();
        }

        private void OnTapped(object? sender, ToolbarTappedEventArgs e)
        {
            // A null or non-numeric name fails the parse, and the tap is ignored.
            if (!int.TryParse(e.NewToolbarItem?.Name, NumberStyles.Integer, CultureInfo.InvariantCulture, out int size))
            {
                return;
            }

            // Only a selected free text takes the size directly. With no selection, or with
            // another kind selected, the default free text settings change, so the next free text
            // drawn gets it.
            if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
            {
                freeText.FontSize = size;
            }
            else
            {
                pdfViewer.AnnotationSettings.FreeText.FontSize = size;
            }

            // The toolbar's font size label is updated only when the desktop free text toolbar
            // exists and its button has this type; otherwise only the size changes.
            if (pdfViewer.FreeTextSecondaryAnnotationToolbarViewDesktop?.FreeTextFontSizeButton is ToolbarIconWithDropdownforZoomPercentage button)
            {
                button.TextLabel.Text = size.ToString(CultureInfo.InvariantCulture) + "px";
            }

            // Closing comes last, after the size and the button label are updated.
            pdfViewer.CloseFontSizeListView();
        }
    }

    /// <summary>
    /// The drop-down list of sticky note icons of the desktop sticky note toolbar.
    /// </summary>
    internal class StickyNoteIconListView : Toolbar
    {
        private readonly SfPdfViewer pdfViewer;

        internal StickyNoteIconListView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "StickyNoteIconListView";
            Items = new ToolbarItemCollection(this);
            TextMarkupAnnotationListView.InitializeList(this, pdfViewer.StickyNoteIconListViewBackgroundColor, OnTapped);
            // There is one item per StickyNoteIcon value, in declaration order. The item key is
            // the enum name, so Enum.TryParse in OnTapped turns it back into the same value.
            foreach (StickyNoteIcon icon in Enum.GetValues<StickyNoteIcon>())
            {
                string key = icon.ToString();
                string label = SfPdfViewerResources.GetLocalizedString(key);
                // When the resource lookup returns an empty label, the raw enum name is shown
                // instead.
                AddListItem(key, ToolbarMaterialFontName.StickyNoteIcons, string.IsNullOrEmpty(label) ? key : label, LiquidGlassConstants.DesktopDropDownWidth).IconNameLabel!.TextColor = pdfViewer.StickyNoteIconListViewTextColor;
            }
        }

        /// <summary>
        /// Releases the list's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= OnTapped;
            }

            ReleaseToolbars();
        }

        private void OnTapped(object? sender, ToolbarTappedEventArgs e)
        {
            // A null or unknown name fails the parse, and nothing changes.
            if (!Enum.TryParse(e.NewToolbarItem?.Name, out StickyNoteIcon icon))
            {
                return;
            }

            // As with font sizes, a selected sticky note takes the icon directly; otherwise the
            // sticky note settings change for the next note.
            if (pdfViewer.SelectedAnnotation is StickyNoteAnnotation stickyNote)
            {
                stickyNote.Icon = icon;
            }
            else
            {
                pdfViewer.AnnotationSettings.StickyNote.Icon = icon;
            }

            // The predicate matches only the chosen icon's key, so only that item gets the pressed
            // colour and any earlier highlight is cleared.
            UpdateListSelection(key => key == icon.ToString(), pdfViewer.StickyNoteIconListViewPressedColor);
            pdfViewer.CloseStickyNoteIconsListViewDesktop();
        }
    }
}
