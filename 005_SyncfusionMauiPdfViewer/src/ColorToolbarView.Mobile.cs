/*
 * Builds the PDF viewer's mobile color palette bar. A tapped swatch is applied to the selected
 * annotation, or to the default settings of the current annotation mode when nothing is selected.
 * The constructor puts fourteen swatches in the scrollable toolbar, and a separator plus an
 * opacity button in the fixed toolbar. Both sit in one two-column grid that becomes
 * FixedToolbarView. Toolbar_Tapped marks the chosen swatch, calls OnColorClicked, and for the
 * opacity button creates, shows or toggles the viewer's slider bar. Which color property changes
 * depends on four mode flags set on this object before the tap; after a swatch is applied, the bar
 * is hidden and its fill and stroke flags are cleared.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Wraps the base Toolbar's ScrollableToolbar and FixedToolbar, and replaces FixedToolbarView
    /// with a grid that holds both of them.
    /// </summary>
    internal class ColorToolbarView : Toolbar
    {
        /// <summary>
        /// Owning viewer; supplies the theme colors, the selected annotation, the annotation
        /// settings and the slider bar that this bar opens.
        /// </summary>
        SfPdfViewer pdfViewer;
        /// <summary>
        /// Grid built in the constructor: column 0 holds the scrollable swatches and column 1 the
        /// fixed items. It is also assigned to FixedToolbarView, so both names refer to it until
        /// FixedToolbarView is reassigned elsewhere.
        /// </summary>
        CustomGrid? ColorToolbarGridView;
        /// <summary>
        /// View of the item that last raised a touch event; kept so its pressed highlight can be
        /// cleared on the next touch.
        /// </summary>
        View? iconView;

        /// <summary>
        /// Set to true so that a tapped swatch changes a fill color (shape fill, free text fill, or
        /// the color of text markup and sticky notes). OnColorClicked checks it first and clears it
        /// after a swatch is applied.
        /// </summary>
        internal bool IsFillColorToolbarVisible
        {
            get;set;
        }
        /// <summary>
        /// Set to true so that a tapped swatch changes the stroke or border color. It is checked
        /// after the fill and free text flags, so it only takes effect when those are false.
        /// </summary>
        internal bool IsStrokeColorToolbarVisible
        {
            get;set;
        }
        /// <summary>
        /// Set to true so that a tapped swatch changes the free text font color. For a selected
        /// free text annotation it is reset after one use.
        /// </summary>
        internal bool IsFreetextFontColorChanging
        {
            get;set;
        }
        /// <summary>
        /// Set to true so that a tapped swatch changes the free text fill color. It is checked
        /// after the font color flag when a free text annotation is selected.
        /// </summary>
        internal bool IsFreetextFillColorChanging
        {
            get;set;
        }
        /// <summary>
        /// Last swatch drawn as selected (ring shown, inner ellipse shrunk to 24). Its look is
        /// reset to 32 before another swatch is marked and whenever the bar's visibility changes
        /// while it is visible.
        /// </summary>
        internal ToolbarColorIcon? PreviousSelectedColorIcon
        {
            get;set;
        }
        public ColorToolbarView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "ColorPickerToolbar";
            // Key is the item name. Item1 is a font glyph or "Separator", Item2 true places the
            // item in the fixed column, and Item3 is the swatch color (null for non-swatches).
            // Dictionary order gives the display order.
            Dictionary<string, (string, bool, Color)> ToolbarIconsItems = new Dictionary<string, (string, bool, Color)>();
                   ToolbarIconsItems.Add("FillColor1", ("", false, Color.FromArgb("#FF0000")));
                   ToolbarIconsItems.Add("FillColor2", ("", false, Color.FromArgb("#FFA200")));
                   ToolbarIconsItems.Add("FillColor3", ("", false, Color.FromArgb("#F3F500")));
                   ToolbarIconsItems.Add("FillColor4", ("", false, Color.FromArgb("#03FF0F")));
                   ToolbarIconsItems.Add("FillColor5", ("", false, Color.FromArgb("#00FFEF")));
                   ToolbarIconsItems.Add("FillColor6", ("", false, Color.FromArgb("#1108FF")));
                   ToolbarIconsItems.Add("FillColor7", ("", false, Color.FromArgb("#B900FF")));
                   ToolbarIconsItems.Add("FillColor8", ("", false, Color.FromArgb("#996100")));
                   ToolbarIconsItems.Add("FillColor9", ("", false, Color.FromArgb("#989900")));
                   ToolbarIconsItems.Add("FillColor10", ("", false, Color.FromArgb("#009907")));
                   ToolbarIconsItems.Add("FillColor11", ("", false, Color.FromArgb("#00998F")));
                   ToolbarIconsItems.Add("FillColor12", ("", false, Color.FromArgb("#060099")));
                   ToolbarIconsItems.Add("FillColor13", ("", false, Color.FromArgb("#6F0099")));
                   ToolbarIconsItems.Add("FillColor14", ("", false, Color.FromArgb("#383737")));
                   ToolbarIconsItems.Add("BackIconSeparator", ("Separator", true, null!));
                   ToolbarIconsItems.Add("Opacity", (ToolbarMaterialFontName.Opacity, true, null!));
                   // Runs before the toolbar hookups below, so ScrollableToolbar and FixedToolbar
                   // already hold every item when their events are wired.
                   AddItems(ToolbarIconsItems, true);
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
                ScrollableToolbar.Tapped += Toolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction += Toolbar_Touch;
                // Tablets pin the swatches to the right of their star column and the fixed items
                // to the left of theirs, so the two groups meet in the middle; phones center both.
                ScrollableToolbar.HorizontalOptions = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? LayoutOptions.End : LayoutOptions.Center;
                if (pdfViewer.TooltipSettings != null)
                {
                    ScrollableToolbar.ToolTipSettings = pdfViewer.TooltipSettings;
                    // The tooltip settings object is the viewer's own instance, so setting the
                    // position here also changes it wherever else that instance is used.
                    ScrollableToolbar.ToolTipSettings.ToolTipPosition = ToolbarRelativePosition.Bottom;
                }
            }
            if (FixedToolbar != null)
            {
                FixedToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
                FixedToolbar.Tapped += Toolbar_Tapped;
                FixedToolbar.ItemTouchInteraction += Toolbar_Touch;
                FixedToolbar.HorizontalOptions = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? LayoutOptions.Start : LayoutOptions.Center;
            }
            ColorToolbarGridView = new CustomGrid();
            ColorToolbarGridView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The fixed column is 52 units wide, enough for the separator and the opacity button;
            // the swatches take all the remaining width.
            ColorToolbarGridView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(52) });
            Grid.SetColumn(ScrollableToolbar, 0);
            Grid.SetColumn(FixedToolbar, 1);
            ColorToolbarGridView.Children.Add(ScrollableToolbar!);
            ColorToolbarGridView.Children.Add(FixedToolbar!);
            // One-unit line along the bottom edge, spanning both columns, that divides this bar
            // from the content below it.
            var border = new BoxView { HeightRequest = 1, Color = Color.FromArgb("#CAC4D0"), VerticalOptions = LayoutOptions.End };
            Grid.SetColumnSpan(border, 2);
            ColorToolbarGridView.Children.Add(border);
            ColorToolbarGridView.Padding = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? new Thickness(16, 0, 16, 0) : new Thickness(6, 0, 6, 0);
            FixedToolbarView = ColorToolbarGridView;
            FixedToolbarView.Background = pdfViewer.MobileToolbarBackgroundColor;
            // Hooks the grid's PropertyChanging so the selection ring is cleared before the bar is
            // hidden or shown again.
            FixedToolbarView.PropertyChanging += FixedToolbarView_PropertyChanging;
        }
        /// <summary>
        /// Restores the last selected swatch to its unselected look (ring hidden, ellipse back to
        /// 32) when IsVisible is about to change and this toolbar's own IsVisible is true. A
        /// reopened palette then starts with no ring.
        /// </summary>
        private void FixedToolbarView_PropertyChanging(object? sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && IsVisible)
            {
                if (PreviousSelectedColorIcon?.Color != null && PreviousSelectedColorIcon.SelectionStroke != null && PreviousSelectedColorIcon.FillEllipse != null)
                {
                    PreviousSelectedColorIcon.SelectionStroke.IsVisible = false;
                    PreviousSelectedColorIcon.FillEllipse.WidthRequest = 32;
                    PreviousSelectedColorIcon.FillEllipse.HeightRequest = 32;
                }
            }
        }
        /// <summary>
        /// Gives pressed feedback. The previous view is always cleared first, so only one item can
        /// look pressed at a time, and any pointer action other than Pressed leaves the current
        /// view transparent.
        /// </summary>
        private void Toolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs? e)
        {
            if (iconView != null)
            {
                iconView.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
            }
            // Stored even when it is not pressed, so the next touch event can clear it.
            iconView = e?.ToolbarItem?.View;
            if (iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed)
            {
                iconView.BackgroundColor = pdfViewer.MobileToolbarIconIsPressedColor;
            }
            else if (iconView != null)
            {
                iconView.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
            }
        }
        /// <summary>
        /// Handles taps on both toolbars. A tap on a swatch clears the old ring, applies the color
        /// through OnColorClicked, and then draws the ring on the new swatch. A tap on Opacity
        /// leaves the ring where it is and only shows or toggles the slider bar.
        /// </summary>
        private void Toolbar_Tapped(object? sender, ToolbarTappedEventArgs? e)
        {
            var currentItemName = e?.NewToolbarItem?.Name;
            if (currentItemName == null)
                return;
            if (e?.NewToolbarItem?.View != null)
            {
                // Gives the tapped view an accessibility name equal to its item name, for example
                // "FillColor3".
                e.NewToolbarItem.View.SetAccessibility(currentItemName, "");
            }
            // Opacity is skipped so the current swatch stays marked while the user adjusts its
            // transparency.
            if (PreviousSelectedColorIcon?.SelectionStroke != null && PreviousSelectedColorIcon.FillEllipse != null && !currentItemName.Equals("Opacity"))
            {
                PreviousSelectedColorIcon.SelectionStroke.IsVisible = false;
                PreviousSelectedColorIcon.FillEllipse.WidthRequest = 32;
                PreviousSelectedColorIcon.FillEllipse.HeightRequest = 32;
            }
            if (e?.NewToolbarItem?.View is ToolbarColorIcon clickedIcon)
            {
                if (clickedIcon?.Color != null)
                {
                    // Saved before OnColorClicked runs, so the swatch is remembered even though
                    // that call hides the bar.
                    PreviousSelectedColorIcon = clickedIcon;
                    OnColorClicked(clickedIcon.Color);
                    if (clickedIcon?.SelectionStroke != null && clickedIcon.FillEllipse != null)
                    {
                        clickedIcon.SelectionStroke.IsVisible = true;
                        // The ellipse shrinks from 32 to 24 so the now visible selection stroke
                        // shows as a ring around it.
                        clickedIcon.FillEllipse.WidthRequest = 24;
                        clickedIcon.FillEllipse.HeightRequest = 24;
                    }
                }
            }
            // The slider bar is created on the first tap of any item. Copying the flags and
            // opening the bar also run on that same tap.
            if (pdfViewer != null && pdfViewer.SliderToolbarViewMobile == null)
            {
                pdfViewer.SliderToolbarViewMobile = new SliderToolbarView(pdfViewer);
            }
            if (pdfViewer?.SliderToolbarViewMobile?.FixedToolbarView != null)
            {
                // The slider bar gets this bar's mode flags on every tap. For a swatch tap,
                // OnColorClicked has already cleared the fill and stroke flags, so false is
                // copied; only an Opacity tap passes the current mode through.
                pdfViewer.SliderToolbarViewMobile.IsFillOpacityToolbarVisible = IsFillColorToolbarVisible;
                pdfViewer.SliderToolbarViewMobile.IsStrokeOpacityToolbarVisible = IsStrokeColorToolbarVisible;
                pdfViewer.SliderToolbarViewMobile.IsFreetextFillColorChanging = IsFreetextFillColorChanging;
                pdfViewer.SliderToolbarViewMobile.IsFreeTextFontColorPalatteVisible = IsFreetextFontColorChanging;
                // The slider bar opened from here always controls opacity, never thickness.
                pdfViewer.SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                if (currentItemName.Equals("Opacity"))
                {
                    // On the first Opacity tap the slider is added to the viewer's toolbar grid,
                    // spanning 4 rows and anchored to the bottom at 64 high. Later taps flip its
                    // visibility instead. Slider values are reloaded each time it becomes visible,
                    // so they match the current annotation.
                    if (!pdfViewer.SliderToolbarViewMobile.IsAddedInView)
                    {
                        pdfViewer.SliderToolbarViewMobile.IsAddedInView = true;
                        pdfViewer.SliderToolbarViewMobile.FixedToolbarView.VerticalOptions = LayoutOptions.End;
                        pdfViewer.SliderToolbarViewMobile.FixedToolbarView.HeightRequest = 64;
                        Grid.SetRowSpan(pdfViewer.SliderToolbarViewMobile.FixedToolbarView, 4);
                        pdfViewer.ToolbarGridView?.Children.Add(pdfViewer.SliderToolbarViewMobile.FixedToolbarView);
                        pdfViewer.SliderToolbarViewMobile.SetSliderValues();
                    }
                    else
                    {
                        pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = !pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible;
                        if (pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible)
                        {
                            pdfViewer.SliderToolbarViewMobile.SetSliderValues();
                        }
                    }
                    // A 128-unit bottom margin lifts the slider above the bars docked at the
                    // bottom of the viewer grid.
                    pdfViewer.SliderToolbarViewMobile.FixedToolbarView.Margin = new Thickness(0, 0, 0, 128);
                }
            }
        }
        /// <summary>
        /// Applies a color chosen from the palette. With an annotation selected, it recolors that
        /// annotation and mirrors the color into the secondary toolbar view model. Without one, it
        /// updates the default settings used for new annotations. Flags are checked in a fixed
        /// order: fill, then free text font or fill, then stroke; only the first match acts. A
        /// non-Color parameter skips the recoloring, but the bars are still hidden.
        /// </summary>
        private void OnColorClicked(object? parameter)
        {
            if (parameter is Color color)
            {
                if (pdfViewer.SelectedAnnotation != null)
                {
                    if (IsFillColorToolbarVisible)
                    {
                        if (pdfViewer.SelectedAnnotation is ShapeAnnotation shapeAnnotation)
                        {
                            if (color == Microsoft.Maui.Graphics.Colors.Transparent)
                            {
                                shapeAnnotation.FillColor = color;
                            }
                            else
                            {
                                // The swatch alpha is replaced by the annotation's opacity. For
                                // example, red picked for a shape at opacity 0.4 becomes red with
                                // alpha 0.4. Transparent is kept as is so that "no fill" stays
                                // fully clear.
                                shapeAnnotation.FillColor = color.WithAlpha(pdfViewer.SelectedAnnotation.Opacity);
                            }
                        }
                        else if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
                        {
                            freeText.FillColor = color.WithAlpha(pdfViewer.SelectedAnnotation.Opacity);
                        }
                        else if (pdfViewer.SelectedAnnotation is HighlightAnnotation || pdfViewer.SelectedAnnotation is StrikeOutAnnotation || pdfViewer.SelectedAnnotation is UnderlineAnnotation || pdfViewer.SelectedAnnotation is SquigglyAnnotation || pdfViewer.SelectedAnnotation is StickyNoteAnnotation)
                        {
                            pdfViewer.SelectedAnnotation.Color = color.WithAlpha(pdfViewer.SelectedAnnotation.Opacity);
                        }
                        pdfViewer.SecondaryAnnotationToolbarViewModel!.FillColor = color;
                    }
                    else if (IsFreetextFontColorChanging || IsFreetextFillColorChanging)
                    {
                        if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
                        {
                            if (IsFreetextFontColorChanging)
                            {
                                // The font color is taken exactly as picked, including its alpha,
                                // and the flag is reset so the next swatch does not change the
                                // font color again.
                                freeText.Color = color;
                                IsFreetextFontColorChanging = false;
                            }
                            else if (IsFreetextFillColorChanging)
                            {
                                // Reapplying the color's own alpha leaves the picked color
                                // unchanged; the annotation opacity is not used here, unlike the
                                // fill branch above.
                                freeText.FillColor = color.WithAlpha(color.Alpha);
                                IsFreetextFillColorChanging = false;
                            }
                        }
                    }
                    else if (IsStrokeColorToolbarVisible)
                    {
                        // Free text has a separate border, so stroke mode colors the border; every
                        // other annotation type changes its main Color.
                        if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeTextAnnotation)
                        {
                            freeTextAnnotation.BorderColor = color.WithAlpha(pdfViewer.SelectedAnnotation.Opacity);
                        }
                        else
                        {
                            pdfViewer.SelectedAnnotation.Color = color.WithAlpha(pdfViewer.SelectedAnnotation.Opacity);
                        }
                        pdfViewer.SecondaryAnnotationToolbarViewModel!.Color = color;
                    }
                }
                else
                {
                    if (IsFillColorToolbarVisible)
                    {
                        SetFillColor(color, pdfViewer.AnnotationMode);
                    }
                    else if (IsFreetextFillColorChanging)
                    {
                        // With nothing selected, the free text defaults keep their current alpha
                        // and take only the RGB of the picked color. For example, red picked over
                        // a default fill with alpha 0.5 gives red with alpha 0.5.
                        pdfViewer.AnnotationSettings.FreeText.FillColor = color.WithAlpha(pdfViewer.AnnotationSettings.FreeText.FillColor.Alpha);
                    }
                    else if (IsFreetextFontColorChanging)
                    {
                        pdfViewer.AnnotationSettings.FreeText.Color = color.WithAlpha(pdfViewer.AnnotationSettings.FreeText.Color.Alpha);
                    }
                    else if (IsStrokeColorToolbarVisible)
                    {
                        SetStrokeColor(color, pdfViewer.AnnotationMode);
                    }
                }
            }
            // A swatch pick closes the slider bar if it is open, so it cannot stay on screen
            // without the palette.
            if (pdfViewer.SliderToolbarViewMobile?.FixedToolbarView != null && pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible)
            {
                pdfViewer.SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
            }
            // Acts on the viewer's ColorToolbarViewMobile instance. It hides the palette and
            // clears its fill and stroke flags, so the next opening must set the mode again. The
            // free text flags are not touched here.
            if (pdfViewer.ColorToolbarViewMobile?.FixedToolbarView != null && pdfViewer.ColorToolbarViewMobile != null)
            {
                pdfViewer.ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                pdfViewer.ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                pdfViewer.ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
            }
        }

        /// <summary>
        /// Stores the picked fill as the default for new annotations of the current mode, using
        /// that mode's opacity as alpha. Text markup and sticky note modes set Color instead,
        /// because those types have no fill. Modes not listed (for example Ink or FreeText) change
        /// only the view model value.
        /// </summary>
        private void SetFillColor(Color color, AnnotationMode annotationMode)
        {
            pdfViewer.SecondaryAnnotationToolbarViewModel!.FillColor = color;
            switch (annotationMode)
            {
                case AnnotationMode.Square:
                    pdfViewer.AnnotationSettings.Square.FillColor = color.WithAlpha(pdfViewer.AnnotationSettings.Square.Opacity);
                    break;
                case AnnotationMode.Circle:
                    pdfViewer.AnnotationSettings.Circle.FillColor = color.WithAlpha(pdfViewer.AnnotationSettings.Circle.Opacity);
                    break;
                case AnnotationMode.Line:
                    pdfViewer.AnnotationSettings.Line.FillColor = color.WithAlpha(pdfViewer.AnnotationSettings.Line.Opacity);
                    break;
                case AnnotationMode.Arrow:
                    pdfViewer.AnnotationSettings.Arrow.FillColor = color.WithAlpha(pdfViewer.AnnotationSettings.Arrow.Opacity);
                    break;
                case AnnotationMode.Polygon:
                    pdfViewer.AnnotationSettings.Polygon.FillColor = color.WithAlpha(pdfViewer.AnnotationSettings.Polygon.Opacity);
                    break;
                case AnnotationMode.Highlight:
                    pdfViewer.AnnotationSettings.Highlight.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Highlight.Opacity);
                    break;
                case AnnotationMode.Underline:
                    pdfViewer.AnnotationSettings.Underline.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Underline.Opacity);
                    break;
                case AnnotationMode.StrikeOut:
                    pdfViewer.AnnotationSettings.StrikeOut.Color = color.WithAlpha(pdfViewer.AnnotationSettings.StrikeOut.Opacity);
                    break;
                case AnnotationMode.Squiggly:
                    pdfViewer.AnnotationSettings.Squiggly.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Squiggly.Opacity);
                    break;
                case AnnotationMode.StickyNote:
                    pdfViewer.AnnotationSettings.StickyNote.Color = color.WithAlpha(pdfViewer.AnnotationSettings.StickyNote.Opacity);
                    break;
            }
        }

        /// <summary>
        /// Stroke counterpart of SetFillColor. It covers Polyline and Ink as well, and for FreeText
        /// it sets BorderColor. Alpha again comes from the mode's opacity setting, and unlisted
        /// modes change only the view model.
        /// </summary>
        private void SetStrokeColor(Color color, AnnotationMode annotationMode)
        {
            pdfViewer.SecondaryAnnotationToolbarViewModel!.Color = color;
            switch (annotationMode)
            {
                case AnnotationMode.Square:
                    pdfViewer.AnnotationSettings.Square.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Square.Opacity);
                    break;
                case AnnotationMode.Circle:
                    pdfViewer.AnnotationSettings.Circle.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Circle.Opacity);
                    break;
                case AnnotationMode.Line:
                    pdfViewer.AnnotationSettings.Line.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Line.Opacity);
                    break;
                case AnnotationMode.Arrow:
                    pdfViewer.AnnotationSettings.Arrow.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Arrow.Opacity);
                    break;
                case AnnotationMode.Polyline:
                    pdfViewer.AnnotationSettings.Polyline.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Polyline.Opacity);
                    break;
                case AnnotationMode.Polygon:
                    pdfViewer.AnnotationSettings.Polygon.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Polygon.Opacity);
                    break;
                case AnnotationMode.Highlight:
                    pdfViewer.AnnotationSettings.Highlight.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Highlight.Opacity);
                    break;
                case AnnotationMode.Underline:
                    pdfViewer.AnnotationSettings.Underline.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Underline.Opacity);
                    break;
                case AnnotationMode.StrikeOut:
                    pdfViewer.AnnotationSettings.StrikeOut.Color = color.WithAlpha(pdfViewer.AnnotationSettings.StrikeOut.Opacity);
                    break;
                case AnnotationMode.Squiggly:
                    pdfViewer.AnnotationSettings.Squiggly.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Squiggly.Opacity);
                    break;
                case AnnotationMode.Ink:
                    pdfViewer.AnnotationSettings.Ink.Color = color.WithAlpha(pdfViewer.AnnotationSettings.Ink.Opacity);
                    break;
                case AnnotationMode.FreeText:
                    pdfViewer.AnnotationSettings.FreeText.BorderColor = color.WithAlpha(pdfViewer.AnnotationSettings.FreeText.Opacity);
                    break;
                case AnnotationMode.StickyNote:
                    pdfViewer.AnnotationSettings.StickyNote.Color = color.WithAlpha(pdfViewer.AnnotationSettings.StickyNote.Opacity);
                    break;
            }
        }

        /// <summary>
        /// Creates a view for each dictionary entry, in order. Entries marked "Separator" become a
        /// separator, the Opacity key becomes a glyph button, and every other entry becomes a color
        /// swatch. Item2 decides whether the item goes to the fixed or the scrollable toolbar. Each
        /// view is also registered in Items as a ToolbarItem under its key.
        /// </summary>
        internal void AddItems(Dictionary<string, (string, bool, Color)> ToolbarIconsItems, bool isLeadingItems)
        {
            foreach (var item in ToolbarIconsItems)
            {
                View itemView;
                // The separator test uses Item1 (the glyph text), while the Opacity test uses the
                // key, so a separator entry needs "Separator" as its value, not as its key.
                if (item.Value.Item1.Equals("Separator"))
                {
                    itemView = new SeparatorView(true)
                    {
                        Background = pdfViewer.MobileSeparatorColor,
                        Margin = new Thickness(8, 20.5, 8, 20.5),
                    };
                }
                else if (item.Key.Equals("Opacity"))
                {
                    itemView = new ToolbarButtonIcon(item.Value.Item1, item.Value.Item3)
                    {
                        Margin = new Thickness(0, 16, 8, 16),
                    };
                }
                else
                {
                    itemView = new ToolbarColorIcon(item.Value.Item3);
                }
                // Item2 false sends the item to the scrollable toolbar. Only an Opacity item
                // placed there gets a localized tooltip.
                if (!item.Value.Item2)
                {
                    if (item.Key.Equals("Opacity"))
                    {
                        ScrollableToolbar?.Items?.Add(new SfToolbarItem
                        {
                            View = itemView,
                            Name = item.Key,
                            ToolTipText = GetTooltipText(item.Key),
                        });
                    }
                    else
                    {
                        ScrollableToolbar?.Items?.Add(new SfToolbarItem
                        {
                            View = itemView,
                            Name = item.Key
                        });
                    }
                }
                else
                {
                    // Fixed items are all given Leading alignment, so they line up from the start
                    // of the 52-unit column in dictionary order.
                    FixedToolbar?.Items?.Add(new SfToolbarItem
                    {
                        View = itemView,
                        Alignment = ToolbarItemAlignment.Leading,
                        Name = item.Key
                    });
                }
                // The bar name is prefixed to the key, for example "ColorPickerToolbarFillColor1".
                // The result serves as both the automation id and the screen reader description.
                var str = string.Concat(Name, item.Key);
                itemView.AutomationId = str;
                itemView.SetValue(SemanticProperties.DescriptionProperty, str);
                var toolbarItem = new ToolbarItem (itemView, item.Key);
                // Each view also becomes a ToolbarItem keyed by its name, so AddExistingItem can
                // find it by that key.
                Items?.AddExistingItem(toolbarItem);
            }
        }

        /// <summary>
        /// Looks up a localized string keyed by the item name and falls back to the name itself
        /// when the lookup returns null or empty, so a tooltip always has text.
        /// </summary>
        string GetTooltipText(string name)
        {
            var text = SfPdfViewerResources.GetLocalizedString(name);

            if (string.IsNullOrEmpty(text))
                text = name;

            return text;
        }

        /// <summary>
        /// Left empty on purpose. Showing and hiding this bar is done by setting
        /// FixedToolbarView.IsVisible, as OnColorClicked and the slider code do.
        /// </summary>
        internal override void ChangeVisibility(bool isVisible)
        {
        }

        /// <summary>
        /// Inserts an item into the scrollable toolbar. Its alignment group is chosen from the
        /// index, counting the current leading and center items. For example, with 3 leading and 2
        /// center items: i = 1 gives Leading, i = 4 gives Center, and i = 5 gives Trailing. An
        /// index past the list length makes List.Insert throw ArgumentOutOfRangeException.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (ScrollableToolbar?.Items == null)
                return;
            // Works on a copy of the items. Only SfToolbarItem entries are kept, so any other
            // BaseToolbarItem in the collection is dropped when the list is written back.
            var items = ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            int firstGroupCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Leading);
            int middleGroupCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            var newItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };
            //i is the index position and -1 represents that an item should be added at the end of the group.
            if (i >= 0)
            {
                if (i < firstGroupCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Leading;
                    items.Insert(i, newItem);
                }
                else if (i < firstGroupCount + middleGroupCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Center;
                    items.Insert(i, newItem);
                }
                else
                {
                    newItem.Alignment = ToolbarItemAlignment.Trailing;
                    items.Insert(i, newItem);
                }
            }
            else
            {
                newItem.Alignment = ToolbarItemAlignment.Center;
                items.Add(newItem);
            }
            // Assigns a new collection instead of changing the old one, so handlers attached to
            // the previous collection instance stop receiving changes.
            ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(items);
        }	

        /// <summary>
        /// With the glass effect on, both the outer view and the grid become transparent so the
        /// effect behind them shows through. Turning it off restores the viewer's mobile toolbar
        /// background. Nothing changes while FixedToolbarView is null.
        /// </summary>
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            if (FixedToolbarView != null)
            {
                if (enableLiquidGlassEffect)
                {
                    FixedToolbarView.Background = Microsoft.Maui.Graphics.Colors.Transparent;
                    if (ColorToolbarGridView != null)
                    {
                        ColorToolbarGridView.Background = Microsoft.Maui.Graphics.Colors.Transparent;
                    }
                }
                else
                {
                    FixedToolbarView.Background = pdfViewer.MobileToolbarBackgroundColor;
                    if (ColorToolbarGridView != null)
                    {
                        ColorToolbarGridView.Background = pdfViewer.MobileToolbarBackgroundColor;
                    }
                }
            }
        }
    }
}
