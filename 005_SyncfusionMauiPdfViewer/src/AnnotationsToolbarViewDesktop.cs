/*
 * Builds the desktop annotation toolbar from a table of tool keys. Each view is registered in both
 * the scrollable toolbar and the item collection, and kept in a property per key so other code can
 * show, hide or enable it. Taps are routed by item key: keys that map to an annotation mode switch
 * the viewer's mode on or off. Other keys open a drop-down list, palette or stamp menu under the
 * tapped button, or delete the selected annotation. Those overlays are created lazily and stored
 * on the viewer, so later taps reuse them, while pointer events paint hover and pressed
 * backgrounds.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop annotation toolbar, shown in the second row of the viewer's toolbar grid. It holds the
    /// annotation tools (text markups and shapes as drop-down groups, ink, eraser, free text, sticky note,
    /// stamps, signature) and, hidden until a tool or an annotation needs them, the property buttons
    /// (colour, thickness, font size, sticky note icon) and delete. The edit toolbars of each tool derive
    /// from it: they show the tool's own button in place of its group and the property buttons it uses.
    /// </summary>
    internal class AnnotationsToolbarViewDesktop : Toolbar
    {
        /// <summary>
        /// The owning viewer, from which annotation mode, settings, selection, palettes and overlay
        /// layouts are read and on which they are stored.
        /// </summary>
        private readonly SfPdfViewer pdfViewer;
        /// <summary>
        /// Last view that received a pointer event, kept so its hover colour can be cleared when
        /// the pointer reaches another item; set to null by DisposeItem.
        /// </summary>
        private View? iconView;

        /// <summary>
        /// Initializes the toolbar of the given viewer.
        /// </summary>
        /// <param name="pdfViewer">The viewer.</param>
        /// <param name="name">The toolbar's name; item automation ids are made of it and the item's key.</param>
        internal AnnotationsToolbarViewDesktop(SfPdfViewer pdfViewer, string name)
        {
            this.pdfViewer = pdfViewer;
            Name = name;
            // The collection must exist before the first AddItem, whose null-conditional
            // Items?.AddExistingItem would otherwise skip every item.
            Items = new ToolbarItemCollection(this);
            // Group entries get a drop-down icon. The members of the text markup and shape groups
            // start hidden, so at first only the group buttons and the single tools show; a member
            // can later be revealed through its button property.
            var tools = new List<(string Key, string Icon, bool IsGroup, bool IsVisible)>
            {
                ("TextMarkups", ToolbarMaterialFontName.TextMarkup, true, true),
                ("Highlight", ToolbarMaterialFontName.Highlight, false, false),
                ("Underline", ToolbarMaterialFontName.Underline, false, false),
                ("Strikeout", ToolbarMaterialFontName.StrikeThrough, false, false),
                ("Squiggly", ToolbarMaterialFontName.Squiggly, false, false),
                ("Shapes", ToolbarMaterialFontName.Shape, true, true),
                ("Square", ToolbarMaterialFontName.Rectangle, false, false),
                ("Circle", ToolbarMaterialFontName.Circle, false, false),
                ("Line", ToolbarMaterialFontName.Line, false, false),
                ("Arrow", ToolbarMaterialFontName.Arrow, false, false),
                ("Polygon", ToolbarMaterialFontName.Polygon, false, false),
                ("Cloud", ToolbarMaterialFontName.Cloud, false, false),
                ("Polyline", ToolbarMaterialFontName.Polyline, false, false),
                ("Ink", ToolbarMaterialFontName.Ink, false, true),
                ("InkEraser", ToolbarMaterialFontName.Eraser, false, true),
                ("FreeText", ToolbarMaterialFontName.FreeText, false, true),
                ("StickyNote", ToolbarMaterialFontName.Notes, false, true),
                ("Stamps", ToolbarMaterialFontName.Stamp, true, true),
                ("Signature", ToolbarMaterialFontName.Signature, false, true),
            };
            foreach (var tool in tools)
            {
                // Plain buttons get a margin of 4 across and 8 down; drop-down icons keep their
                // own layout.
                View view = tool.IsGroup ? new ToolbarIconWithDropDown(tool.Icon) : new ToolbarButtonIcon(tool.Icon) { Margin = new Thickness(4, 8, 4, 8) };
                AddItem(tool.Key, view, ToolbarItemAlignment.Center, tool.IsVisible);
            }

            // All property items start hidden, and the separator only divides them from the tools
            // once they are shown.
            AddItem("ColorPickerSeparator", new SeparatorView(true) { Color = pdfViewer.PrimaryToolbarViewDesktopSeparatorColor, Margin = new Thickness(0, 16, 0, 16) }, ToolbarItemAlignment.Center, false);
            AddItem(ColorPickerText, new ToolbarButtonIcon(ToolbarMaterialFontName.StokeColor) { Margin = new Thickness(4, 8, 4, 8) }, ToolbarItemAlignment.Center, false);
            AddItem("Thickness", new ToolbarButtonIcon(ToolbarMaterialFontName.Thickness) { Margin = new Thickness(4, 8, 4, 8) }, ToolbarItemAlignment.Center, false);
            // The label is built once from the free text default font size plus a px suffix, so a
            // size of 12 reads 12px.
            AddItem("FontSize", new ToolbarIconWithDropdownforZoomPercentage(pdfViewer.AnnotationSettings.FreeText.FontSize + "px"), ToolbarItemAlignment.Center, false);
            AddItem("StickyNoteIcons", new ToolbarIconWithDropDown(ToolbarMaterialFontName.StickyNoteIcons), ToolbarItemAlignment.Center, false);
            AddItem(DeleteText, new ToolbarButtonIcon(ToolbarMaterialFontName.Delete) { Margin = new Thickness(4, 8, 4, 8) }, ToolbarItemAlignment.Center, false);

            // Handlers are attached only when the base toolbar exposes a scrollable toolbar;
            // DisposeItem removes the same two.
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = pdfViewer.ToolbarDesktopBackgroundColor;
                ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction += ScrollableToolbar_Touch;
                if (pdfViewer.TooltipSettings != null)
                {
                    // The viewer's tooltip settings are only assigned when it has them; otherwise
                    // the scrollable toolbar keeps its own.
                    ScrollableToolbar.ToolTipSettings = pdfViewer.TooltipSettings;
                }
            }
        }

        /// <summary>
        /// Gets the key of the colour picker item.
        /// </summary>
        internal string ColorPickerText => "ColorPicker";

        /// <summary>
        /// Gets the key of the delete item.
        /// </summary>
        internal string DeleteText => "Delete";

        /// <summary>
        /// Each button property is set by AddItem from its item key and stays null until that key
        /// is added.
        /// </summary>
        internal View? TextMarkupButton { get; private set; }

        internal View? HighlightButton { get; private set; }

        internal View? UnderlineButton { get; private set; }

        internal View? StrikeoutButton { get; private set; }

        internal View? SquigglyButton { get; private set; }

        internal View? ShapeButton { get; private set; }

        internal View? RectangleButton { get; private set; }

        internal View? CircleButton { get; private set; }

        internal View? LineButton { get; private set; }

        internal View? ArrowButton { get; private set; }

        internal View? PolygonButton { get; private set; }

        internal View? CloudButton { get; private set; }

        internal View? PolylineButton { get; private set; }

        internal View? InkButton { get; private set; }

        internal View? EraserButton { get; private set; }

        internal View? FreeTextButton { get; private set; }

        internal View? StickyNoteButton { get; private set; }

        internal View? StampButton { get; private set; }

        internal View? SignatureButton { get; private set; }

        internal View? ColorPickerButton { get; private set; }

        internal View? ThicknessButton { get; private set; }

        internal View? FreeTextFontSizeButton { get; private set; }

        internal View? StickyNoteIconsButton { get; private set; }

        internal View? DeleteButton { get; private set; }

        /// <summary>
        /// Clears the pressed look of every tool button, before the button of the current tool is marked.
        /// </summary>
        internal void ClearButtonHighlights()
        {
            if (Items == null)
            {
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                // Disabled views are skipped and keep whatever background they have.
                if (Items[i].View is View view && view.IsEnabled)
                {
                    view.Background = Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// Releases the toolbar's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            // Detaching the two constructor handlers stops taps and touches from reaching this
            // instance after disposal.
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= ScrollableToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction -= ScrollableToolbar_Touch;
            }

            iconView = null;
            // Released only after the handlers above are detached.
            ReleaseToolbars();
        }

        /// <summary>
        /// Gets the annotation mode a tool button starts, or <see cref="AnnotationMode.None"/> for other buttons.
        /// </summary>
        private static AnnotationMode ModeOf(string key)
        {
            // Text markup keys are tried first, then shape keys, then the single tools in the
            // switch; a key none of them maps gives None, which the tap handler reads as not a
            // tool.
            var mode = TextMarkupAnnotationListView.ModeOf(key);
            if (mode == AnnotationMode.None)
            {
                mode = ShapeAnnotationListView.ModeOf(key);
            }

            return mode != AnnotationMode.None ? mode : key switch
            {
                "Ink" => AnnotationMode.Ink,
                "InkEraser" => AnnotationMode.InkEraser,
                "FreeText" => AnnotationMode.FreeText,
                "StickyNote" => AnnotationMode.StickyNote,
                "Signature" => AnnotationMode.Signature,
                _ => AnnotationMode.None,
            };
        }

        /// <summary>
        /// Sets visibility, then an automation id and semantic description of Name plus key (a
        /// toolbar named Annot gives AnnotInk for the Ink key). Adds the view to both collections
        /// under the key, which the tap and touch handlers read back as the item name.
        /// </summary>
        private void AddItem(string key, View view, ToolbarItemAlignment alignment, bool isVisible)
        {
            view.IsVisible = isVisible;
            view.AutomationId = Name + key;
            SemanticProperties.SetDescription(view, view.AutomationId);
            // When the resources give an empty or null text for the key, the tooltip falls back to
            // the key itself.
            string tooltip = SfPdfViewerResources.GetLocalizedString(key);
            ScrollableToolbar?.Items?.Add(new SfToolbarItem { View = view, Name = key, Alignment = alignment, ToolTipText = string.IsNullOrEmpty(tooltip) ? key : tooltip });
            Items?.AddExistingItem(new ToolbarItem(view, key));
            // Keys with no case here, such as the separator, set no property.
            switch (key)
            {
                case "TextMarkups": TextMarkupButton = view; break;
                case "Highlight": HighlightButton = view; break;
                case "Underline": UnderlineButton = view; break;
                case "Strikeout": StrikeoutButton = view; break;
                case "Squiggly": SquigglyButton = view; break;
                case "Shapes": ShapeButton = view; break;
                case "Square": RectangleButton = view; break;
                case "Circle": CircleButton = view; break;
                case "Line": LineButton = view; break;
                case "Arrow": ArrowButton = view; break;
                case "Polygon": PolygonButton = view; break;
                case "Cloud": CloudButton = view; break;
                case "Polyline": PolylineButton = view; break;
                case "Ink": InkButton = view; break;
                case "InkEraser": EraserButton = view; break;
                case "FreeText": FreeTextButton = view; break;
                case "StickyNote": StickyNoteButton = view; break;
                case "Stamps": StampButton = view; break;
                case "Signature": SignatureButton = view; break;
                case "ColorPicker": ColorPickerButton = view; break;
                case "Thickness": ThicknessButton = view; break;
                case "FontSize": FreeTextFontSizeButton = view; break;
                case "StickyNoteIcons": StickyNoteIconsButton = view; break;
                case "Delete": DeleteButton = view; break;
            }
        }

        /// <summary>
        /// Runs the command of a tapped item: a tool starts (or, tapped again, ends) its annotation mode; a
        /// group or property button opens its drop-down list or palette under it; delete removes the
        /// selected annotation.
        /// </summary>
        private void ScrollableToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            // A tap with no item, no view or a disabled view does nothing.
            string? key = e.NewToolbarItem?.Name;
            View? view = e.NewToolbarItem?.View;
            if (key == null || view == null || !view.IsEnabled)
            {
                return;
            }

            // The view's X becomes the left edge of whatever opens under the button.
            double x = view.X;
            var mode = ModeOf(key);
            if (mode != AnnotationMode.None)
            {
                pdfViewer.CloseOverlayToolbar();
                bool isCloud = key == "Cloud";
                // Polygon mode is shared by two buttons told apart by the border style. If the
                // Cloud key yields Polygon mode while the polygon border is Solid, isSameTool is
                // false, the style turns Cloudy and the mode stays Polygon under the other tool. A
                // second Cloud tap finds Cloudy, so isSameTool is true and the mode ends.
                bool isSameTool = pdfViewer.AnnotationMode == mode
                    && (mode != AnnotationMode.Polygon || (pdfViewer.AnnotationSettings.Polygon.BorderStyle == BorderStyle.Cloudy) == isCloud);
                if (mode == AnnotationMode.Polygon)
                {
                    pdfViewer.AnnotationSettings.Polygon.BorderStyle = isCloud ? BorderStyle.Cloudy : BorderStyle.Solid;
                }

                // A tap on the current tool sets the mode to None, so each tool button toggles.
                pdfViewer.AnnotationMode = isSameTool ? AnnotationMode.None : mode;
                return;
            }

            switch (key)
            {
                case "TextMarkups":
                    // Each list view is created once on the viewer and reused; the layout returned
                    // by ToggleDropDown is stored back so the next tap finds it and can hide it.
                    pdfViewer.TextMarkupAnnotationListView ??= new TextMarkupAnnotationListView(pdfViewer);
                    pdfViewer.TextMarkupListViewLayout = ToggleDropDown(pdfViewer.TextMarkupListViewLayout, pdfViewer.TextMarkupAnnotationListView, x, LiquidGlassConstants.DesktopTextMarkupDropDownWidth);
                    break;
                case "Shapes":
                    pdfViewer.ShapeAnnotationListView ??= new ShapeAnnotationListView(pdfViewer);
                    pdfViewer.ShapeAnnotationListViewLayout = ToggleDropDown(pdfViewer.ShapeAnnotationListViewLayout, pdfViewer.ShapeAnnotationListView, x, LiquidGlassConstants.DesktopDropDownWidth);
                    pdfViewer.ShapeAnnotationListView.DisappearHighlight();
                    break;
                case "FontSize":
                    pdfViewer.FontSizeListView ??= new FontSizeListView(pdfViewer);
                    pdfViewer.FontSizeListViewLayout = ToggleDropDown(pdfViewer.FontSizeListViewLayout, pdfViewer.FontSizeListView, x, LiquidGlassConstants.DesktopFontSizeDropDownWidth);
                    break;
                case "StickyNoteIcons":
                    pdfViewer.StickyNoteIconListView ??= new StickyNoteIconListView(pdfViewer);
                    pdfViewer.StickyNoteIconListViewLayout = ToggleDropDown(pdfViewer.StickyNoteIconListViewLayout, pdfViewer.StickyNoteIconListView, x, LiquidGlassConstants.DesktopDropDownWidth);
                    break;
                case "Stamps":
                    ShowStampMenu(x);
                    break;
                case "ColorPicker":
                    ShowColorPalette(x);
                    break;
                case "Thickness":
                    // Unlike the drop-downs, the thickness palette is shown again on every tap
                    // rather than toggled.
                    pdfViewer.CloseOverlayToolbar();
                    if (pdfViewer.ThicknessPalette == null)
                    {
                        pdfViewer.CreateThicknessPalette();
                    }

                    pdfViewer.ThicknessPalette?.ShowAt(x);
                    break;
                case "Delete":
                    // With nothing selected, delete does nothing.
                    if (pdfViewer.SelectedAnnotation != null)
                    {
                        pdfViewer.RemoveAnnotation(pdfViewer.SelectedAnnotation);
                    }

                    break;
            }
        }

        /// <summary>
        /// Shows the palette that fits the annotation in use: free text colours, shape stroke and fill, or colours.
        /// </summary>
        private void ShowColorPalette(double x)
        {
            pdfViewer.CloseOverlayToolbar();
            // A selected annotation decides the palette; the current mode decides only when
            // nothing is selected.
            var selected = pdfViewer.SelectedAnnotation;
            var mode = pdfViewer.AnnotationMode;
            // Selected free text, or free text mode with no selection, opens the free text colour
            // palette.
            if (selected is FreeTextAnnotation || (selected == null && mode == AnnotationMode.FreeText))
            {
                if (pdfViewer.FreeTextColorPalette == null)
                {
                    pdfViewer.CreateFreeTextColorPalette();
                }

                pdfViewer.FreeTextColorPalette?.ShowAt(x);
            }
            else if (selected is ShapeAnnotation || (selected == null && (mode == AnnotationMode.Square || mode == AnnotationMode.Circle || mode == AnnotationMode.Polygon)))
            {
                // Shape annotations, and the square, circle and polygon modes with no selection,
                // get the palette with stroke and fill colours.
                if (pdfViewer.StrokeAndFillColorPalette == null)
                {
                    pdfViewer.CreateStrokeAndFillColorPalette();
                }

                pdfViewer.StrokeAndFillColorPalette?.ShowAt(x);
            }
            else
            {
                // Every other case, such as ink or line mode or a selected text markup, gets the
                // plain colour palette.
                if (pdfViewer.ColorPalette == null)
                {
                    pdfViewer.CreateColorPalette();
                }

                pdfViewer.ColorPalette?.ShowAt(x);
            }
        }

        /// <summary>
        /// Shows the stamp menu (standard or custom stamps) under the stamp button.
        /// </summary>
        private void ShowStampMenu(double x)
        {
            // Visibility is read before the overlay is closed, so the state from before the tap
            // decides; a menu that was shown is not reopened, making the button a toggle.
            bool wasVisible = pdfViewer.StampContextMenu?.IsVisible == true;
            pdfViewer.CloseOverlayToolbar();
            if (wasVisible)
            {
                return;
            }

            if (pdfViewer.StampContextMenu == null)
            {
                // The menu is created once, added to the viewer's children and reused on later
                // taps.
                pdfViewer.StampContextMenu = new StampContextMenu(pdfViewer);
                pdfViewer.Children.Add(pdfViewer.StampContextMenu);
            }

            // A top margin of twice the desktop toolbar height puts the menu below both toolbar
            // rows, left-aligned with the button.
            pdfViewer.StampContextMenu.Margin = new Thickness(x, 2 * ToolbarConstants.TopToolbarDesktopHeight, 0, 0);
            pdfViewer.StampContextMenu.IsVisible = true;
        }

        /// <summary>
        /// Shows a drop-down list under its button, creating its layout on first use, or hides it when it is shown.
        /// </summary>
        private MoreOptionToolbarLayout ToggleDropDown(MoreOptionToolbarLayout? layout, Toolbar list, double x, double width)
        {
            // As with the stamp menu, visibility is taken before closing, so a tap on a list that
            // was shown leaves it hidden.
            bool wasVisible = layout?.IsVisible == true;
            pdfViewer.CloseOverlayToolbar();
            if (layout == null)
            {
                // A new layout wraps the list's scrollable toolbar at the requested width and is
                // added to the viewer once; the caller keeps the returned reference.
                layout = new MoreOptionToolbarLayout
                {
                    WidthRequest = width,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Content = list.ScrollableToolbar,
                };
                pdfViewer.Children.Add(layout);
                wasVisible = false;
            }

            // Under its button, kept within the viewer (right-to-left, the buttons lie at its right end).
            layout.Margin = new Thickness(Math.Max(0, Math.Min(x, pdfViewer.Width - width)), 2 * ToolbarConstants.TopToolbarDesktopHeight - 8, 0, 0);
            // For example, x of 500 with a width of 200 in a viewer 600 wide clamps the left
            // margin to 400, while x of 100 stays 100, and a viewer narrower than the width gives
            // 0. The top sits 8 above that of the stamp menu.
            layout.IsVisible = !wasVisible;
            return layout;
        }

        /// <summary>
        /// Shows the hovered and pressed look of the touched item.
        /// </summary>
        private void ScrollableToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {
            // Events with no view, or on a disabled view, change nothing.
            var view = e?.ToolbarItem?.View;
            if (view == null || e == null || !view.IsEnabled)
            {
                return;
            }

            // When the pointer moves to another item, the previous unstyled view is reset to
            // transparent, but only if its background is still exactly the hover colour; a pressed
            // or other colour is left alone.
            if (iconView != null && iconView != view && iconView.Style == null && iconView.Background is SolidColorBrush brush && brush.Color == pdfViewer.DesktopToolbarIconIsHoveredColor)
            {
                iconView.Background = Colors.Transparent;
            }

            iconView = view;
            // Styled views and the button of the current annotation mode keep their look, so
            // hovering never erases the mark of the active tool.
            if (view.Style != null || IsCurrentTool(e.ToolbarItem?.Name))
            {
                return;
            }

            // Pressed maps to the pressed colour, Entered to the hover colour, and Exited or
            // Released to transparent; any other action leaves the background as it is.
            if (e.PointerActions == ToolbarItemPointerActions.Pressed)
            {
                view.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
            }
            else if (e.PointerActions == ToolbarItemPointerActions.Entered)
            {
                view.Background = pdfViewer.DesktopToolbarIconIsHoveredColor;
            }
            else if (e.PointerActions == ToolbarItemPointerActions.Exited || e.PointerActions == ToolbarItemPointerActions.Released)
            {
                view.Background = Colors.Transparent;
            }
        }

        private bool IsCurrentTool(string? key)
        {
            // True only when the key maps to a mode other than None and that mode equals the
            // viewer's current annotation mode.
            return key != null && ModeOf(key) is var mode && mode != AnnotationMode.None && mode == pdfViewer.AnnotationMode;
        }
    }
}
