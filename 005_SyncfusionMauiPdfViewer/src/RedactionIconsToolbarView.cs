/*
 * Builds the mobile redaction toolbar: six icon buttons whose taps switch the viewer's redaction
 * mode, open redaction dialogs, apply marks or delete the selected mark. The constructor creates
 * the buttons through AddItems, attaches tap, touch and property-changed handlers to the
 * scrollable toolbar, and copies the viewer's tooltip settings. The viewer's RedactionMode,
 * SelectedRedactionMark and RedactionMarks drive button highlights and enabled states, both on tap
 * and whenever the toolbar's visibility changes. Gradient indicators placed in the viewer's
 * toolbar grid are shown or hidden as the strip scrolls. DisposeItem undoes all of this and should
 * be the last call made on an instance.
 */
using Syncfusion.Maui.Toolbar;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Core;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using System.Collections.ObjectModel;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Keeps references to the text, area, delete and apply buttons so their highlight and enabled
    /// state can be refreshed without searching the item collections.
    /// </summary>
    internal class RedactionIconsToolbarView : Toolbar
    {
        /// <summary>
        /// Stores the PDF viewer instance.
        /// </summary>
        SfPdfViewer? pdfViewer;
        
        /// <summary>
        /// Specifies whether the toolbar is scrollable.
        /// </summary>
        private bool isScrollable;

        /// <summary>
        /// Holds the horizontal scroll position.
        /// </summary>
        private double scrollX;

        /// <summary>
        /// Indicator shown at the end of the toolbar when more items can be scrolled into view.
        /// </summary>
        internal Grid? ScrollableIndicatorEnd;

        /// <summary>
        /// Indicator shown at the start of the toolbar when more items can be scrolled into view.
        /// </summary>
        internal Grid? ScrollableIndicatorStart;

        /// <summary>
        /// Gets or sets the text mark button.
        /// </summary>
        internal View? TextMarkButton { get; set; }

        /// <summary>
        /// Gets or sets the area redaction button.
        /// </summary>
        internal View? AreaMarkButton { get; set; }

        /// <summary>
        /// Gets or sets the delete button.
        /// </summary>
        internal View? DeleteButton { get; set; }

        /// <summary>
        /// Gets or sets the apply button.
        /// </summary>
        internal View? ApplyButton { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionIconsToolbarView"/> class.
        /// </summary>
        /// <param name="pdfviewer">The PDF viewer instance.</param>
        public RedactionIconsToolbarView(SfPdfViewer pdfviewer)
        {
            // Name is set before AddItems runs because every button's automation id and semantic
            // description are built from it.
            this.Name = "RedactionToolbar";
            this.pdfViewer = pdfviewer;
            var toolbarIcons = new Dictionary<string, string>();
            // Items must exist before AddItems, which registers each button here as well as in the
            // scrollable toolbar.
            this.Items = new ToolbarItemCollection(this);
            // Each key is both the item name matched in the tap and touch handlers and the
            // resource key for the tooltip text, so renaming a key changes all three.
            toolbarIcons.Add("RedactText", ToolbarMaterialFontName.TextRedact);
            toolbarIcons.Add("RedactArea", ToolbarMaterialFontName.AreaRedact);
            toolbarIcons.Add("RedactPages", ToolbarMaterialFontName.PageRedact);
            toolbarIcons.Add("Properties", ToolbarMaterialFontName.EditProperties);
            toolbarIcons.Add("Apply", ToolbarMaterialFontName.CircleCheck);
            toolbarIcons.Add("Delete", ToolbarMaterialFontName.Delete);
            this.AddItems(toolbarIcons);
            // When there is no scrollable toolbar, the buttons are still created and kept in
            // Items, but no handlers are attached and no tooltips are set.
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.AutomationId = this.Name;
                this.ScrollableToolbar.Background = this.pdfViewer.MobileToolbarBackgroundColor;
                // These three subscriptions are removed in DisposeItem; a handler added here
                // without a matching removal there keeps this instance reachable from the toolbar.
                this.ScrollableToolbar.Tapped += RedactionIconsToolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction += RedactionIconsToolbar_Touch;
                this.ScrollableToolbar.PropertyChanged += ScrollableToolbar_PropertyChanged;
                if (this.pdfViewer.TooltipSettings != null)
                {
                    // The viewer's settings object itself is assigned, so forcing the position to
                    // Top here also changes it on the viewer's TooltipSettings.
                    this.ScrollableToolbar.ToolTipSettings = this.pdfViewer.TooltipSettings;
                    this.ScrollableToolbar.ToolTipSettings.ToolTipPosition = ToolbarRelativePosition.Top;
                }
            }
        }

        /// <summary>
        /// Disposes redaction toolbar view resources.
        /// </summary>
        internal void DisposeItem()
        {
            // Removes the indicator grids from the viewer's toolbar grid before they are cleared
            // and nulled below, so none stay on screen after disposal.
            if (this.pdfViewer?.ToolbarGridView != null)
            {
                this.pdfViewer.ToolbarGridView.Children?.Remove(this.ScrollableIndicatorStart);
                this.pdfViewer.ToolbarGridView.Children?.Remove(this.ScrollableIndicatorEnd);
            }

            if (this.ScrollableToolbar != null)
            {
                // Every handler this class may attach is removed, including the scroll and size
                // handlers, so later events from the toolbar no longer reach this instance.
                this.ScrollableToolbar.Tapped -= RedactionIconsToolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction -= RedactionIconsToolbar_Touch;
                this.ScrollableToolbar.PropertyChanged -= ScrollableToolbar_PropertyChanged;
                this.ScrollableToolbar.ScrollChanged -= ScrollView_ScrollChanged;
                this.ScrollableToolbar.ScrollChanged -= ScrollableToolbar_ScrollChanged;
                this.ScrollableToolbar.SizeChanged -= ScrollableToolbar_SizeChanged;
                this.ScrollableToolbar.Padding = new Thickness(60, 0, 0, 0);
            }

            if (this.ScrollableToolbar?.Items != null)
            {
                // Each item's view has its platform handler disconnected and is then detached from
                // the item before the collection is cleared, so native views are released along
                // with the item.
                for (var i = 0; i < this.ScrollableToolbar.Items.Count; i++)
                {
                    var item = this.ScrollableToolbar.Items[i] as SfToolbarItem;

                    if (item != null && item.View != null)
                    {
                        item.View.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }

            this.ScrollableToolbar?.Items?.Clear();
            this.ScrollableToolbar?.Children.Clear();
            this.ScrollableToolbar?.Clear();
            // The toolbar's own handler is disconnected and nulled before Dispose, after its items
            // and children are gone.
            this.ScrollableToolbar?.Handler?.DisconnectHandler();
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.Handler = null;
            }
            this.ScrollableToolbar?.Dispose();
            this.ScrollableToolbar = null;

            // The fixed toolbar goes through the same release steps as the scrollable one, except
            // that it is not disposed.
            if (this.FixedToolbar?.Items != null)
            {
                for (var i = 0; i < this.FixedToolbar.Items.Count; i++)
                {
                    var item = this.FixedToolbar.Items[i] as SfToolbarItem;

                    if (item != null && item.View != null)
                    {
                        item.View.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }

            this.FixedToolbar?.Handler?.DisconnectHandler();
            this.FixedToolbar?.Items?.Clear();
            this.FixedToolbar?.Clear();
            this.FixedToolbar = null;

            // The overlay toolbar is released the same way, then the base class's FixedToolbarView
            // reference is also cleared.
            if (this.OverlayToolbar?.Items != null)
            {
                for (var i = 0; i < this.OverlayToolbar.Items.Count; i++)
                {
                    var item = this.OverlayToolbar.Items[i] as SfToolbarItem;

                    if (item != null && item.View != null)
                    {
                        item.View.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }

            this.OverlayToolbar?.Handler?.DisconnectHandler();
            this.OverlayToolbar?.Items?.Clear();
            this.OverlayToolbar?.Clear();
            this.OverlayToolbar = null;
            base.FixedToolbarView = null;

            this.ScrollableIndicatorEnd?.Children.Clear();
            this.ScrollableIndicatorEnd?.Clear();
            this.ScrollableIndicatorEnd = null;
            this.ScrollableIndicatorStart?.Children.Clear();
            this.ScrollableIndicatorStart?.Clear();
            this.ScrollableIndicatorStart = null;
            // After this, every handler in the class that checks pdfViewer for null does nothing,
            // so calls arriving late are harmless.
            this.pdfViewer = null;
        }

        /// <summary>
        /// Creates one icon button per entry, stores the four buttons whose state changes later,
        /// and registers each button in both the scrollable toolbar and Items.
        /// </summary>
        internal void AddItems(Dictionary<string, string> ToolbarIconsItems)
        {
            foreach (KeyValuePair<string, string> item in ToolbarIconsItems!)
            {
                // The icon glyph comes from the dictionary value; the key only identifies the
                // button.
                var view = new ToolbarButtonIcon(item.Value, null, null);
                if (item.Key.Equals("RedactText"))
                {
                    this.TextMarkButton = view;
                }
                if (item.Key.Equals("RedactArea"))
                {
                    this.AreaMarkButton = view;
                }
                if (item.Key.Equals("Delete"))
                {
                    this.DeleteButton = view;
                }
                if (item.Key.Equals("Apply"))
                {
                    this.ApplyButton = view;
                }
                // Every button starts with a uniform 12-unit margin; ScrollableToolbar_SizeChanged
                // only changes the margin of End-aligned items.
                view.Margin = new Thickness(12);
                var itemName = GetTooltipText(item.Key);

                // Buttons added here are all Start-aligned and named with their key, which
                // RedactionIconsToolbar_Tapped matches against.
                this.ScrollableToolbar?.Items?.Add(new SfToolbarItem { View = view, Alignment = ToolbarItemAlignment.Start, Name = item.Key, ToolTipText = itemName });

                // The automation id joins the toolbar name and the key, for example
                // "RedactionToolbar" plus "Apply" gives "RedactionToolbarApply"; the same string
                // becomes the screen-reader description.
                var automationID = this.Name + item.Key;
                view.AutomationId = automationID;
                SemanticProperties.SetDescription(view, automationID);
                ToolbarItem toolbarItem = new ToolbarItem(view, item.Key);
                this.Items?.AddExistingItem(toolbarItem);
            }
        }
        /// <summary>
        /// Recomputes horizontal margins of End-aligned items so they either spread across the
        /// viewer width or fall back to fixed margins when the content is wider than the viewer.
        /// </summary>
        private void ScrollableToolbar_SizeChanged(object? sender, EventArgs e)
        {
            if (pdfViewer != null && pdfViewer.ToolbarGridView != null && this.ScrollableToolbar != null)
            {
                double toolbarWidth = 0;
                if (this.ScrollableToolbar != null && this.ScrollableToolbar.ToolbarLayout != null)
                {
                    // Content width is the full width of the laid-out items, which can exceed the
                    // visible width; it stays 0 when there is no layout.
                    toolbarWidth = this.ScrollableToolbar.ToolbarLayout.GetContentSize().Width;
                }
                double rightAlignedWidth = 0;
                if (this.ScrollableToolbar?.Items != null)
                {
                    foreach (var item in this.ScrollableToolbar.Items)
                    {
                        if (item != null && item.Alignment == ToolbarItemAlignment.End)
                        {
                            // Each End-aligned item is counted at the fixed icon size, not its
                            // measured width.
                            rightAlignedWidth += ToolbarConstants.IconSize;
                        }
                    }
                }
                // The gap stays 12 when there are no End-aligned items.
                var gap = 12.0d;
                if (this.ScrollableToolbar != null)
                {
                    if (this.ScrollableToolbar?.Items.Count > 0)
                    {
                        var scrollableItems = this.ScrollableToolbar?.Items
                                            .OfType<SfToolbarItem>()
                                            .Where(item => item.Alignment == ToolbarItemAlignment.End)
                                            .ToList();
                        if (scrollableItems != null && scrollableItems.Count() > 0)
                        {
                            // The width left over after the icons is split evenly between the
                            // End-aligned items, and then halved for the left and right sides;
                            // with n items, gap = (viewer width − n × IconSize) / n / 2.
                            gap = (pdfViewer.Width - rightAlignedWidth) / scrollableItems.Count() / 2;
                        }
                        if (scrollableItems != null)
                        {
                            foreach (var item in scrollableItems)
                            {
                                if (item.View != null)
                                {
                                    // When the content overflows the viewer, tablets get 40-unit
                                    // side margins and other devices get a uniform 12.
                                    if (toolbarWidth > pdfViewer.Width)
                                    {
                                        item.View.Margin = Microsoft.Maui.Devices.DeviceInfo.Current.Idiom == DeviceIdiom.Tablet
                                            ? new Thickness(40, 12, 40, 12) : new Thickness(12);
                                    }
                                    else
                                    {
                                        // When the content fits, tablets use the computed gap on
                                        // both sides and keep the top and bottom margins; other
                                        // devices get fixed 40-unit side margins.
                                        item.View.Margin = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet
                                        ? new Thickness(gap, item.View.Margin.Top, gap, item.View.Margin.Bottom) : new Thickness(40, 12, 40, 12);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the latest horizontal offset, and treats any offset of zero or more as
        /// scrollable.
        /// </summary>
        private void ScrollableToolbar_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            scrollX = e.ScrollX;
            if (e.ScrollX >= 0)
            {
                isScrollable = true;
            }
            else
            {
                isScrollable = false;
            }
        }
        /// <summary>
        /// Looks up the localized tooltip for an item key, falling back to the key itself when the
        /// resource is missing or empty.
        /// </summary>
        private string GetTooltipText(string name)
        {
            string itemName = SfPdfViewerResources.GetLocalizedString(name);
            if (String.IsNullOrEmpty(itemName))
            {
                itemName = name;
            }
            return itemName;
        }
        /// <summary>
        /// Reacts to the scrollable toolbar being re-parented or shown or hidden: it updates the
        /// scroll indicators, then refreshes button highlights and enabled states from the viewer.
        /// </summary>
        private void ScrollableToolbar_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Parent" || e.PropertyName == "IsVisible")
            {
                // In right-to-left layout, scrolling starts from the other side, so only the start
                // indicator is shown when the toolbar is visible.
                if (pdfViewer != null && pdfViewer.FlowDirection == FlowDirection.RightToLeft)
                {
                    if (this.ScrollableIndicatorEnd != null && this.ScrollableIndicatorStart != null)
                    {
                        if (this.ScrollableToolbar != null && this.ScrollableToolbar.IsVisible)
                        {
                            this.ScrollableIndicatorEnd.IsVisible = false;
                            this.ScrollableIndicatorStart.IsVisible = true;
                        }
                        else
                        {
                            this.ScrollableIndicatorEnd.IsVisible = false;
                            this.ScrollableIndicatorStart.IsVisible = false;
                        }
                    }
                }
                else
                {
                    // In left-to-right layout, the end indicator is shown only when both this
                    // toolbar and the viewer's mobile redaction view are visible; otherwise both
                    // indicators are hidden.
                    if (this.ScrollableIndicatorEnd != null && this.ScrollableIndicatorStart != null && pdfViewer != null && pdfViewer.RedactionIconsViewMobile != null)
                    {
                        if (this.ScrollableToolbar != null && this.ScrollableToolbar.IsVisible && pdfViewer.RedactionIconsViewMobile.IsVisible)
                        {
                            this.ScrollableIndicatorEnd.IsVisible = true;
                            this.ScrollableIndicatorStart.IsVisible = false;
                        }
                        else
                        {
                            this.ScrollableIndicatorEnd.IsVisible = false;
                            this.ScrollableIndicatorStart.IsVisible = false;
                        }
                    }
                }
            }
            // Highlights show the current mode each time the toolbar is shown or hidden, because
            // the mode may have been changed elsewhere while the toolbar was hidden.
            if (e.PropertyName == "IsVisible" && this.ScrollableToolbar != null)
            {
                if (this.pdfViewer != null && TextMarkButton != null)
                {
                    if (this.pdfViewer.RedactionMode == RedactionMode.Text)
                    {
                        TextMarkButton.Background = this.pdfViewer?.DesktopToolbarIconIsPressedColor;
                    }
                    else
                    {
                        TextMarkButton.Background = Colors.Transparent;
                    }
                }

                if (this.pdfViewer != null && AreaMarkButton != null)
                {
                    if (this.pdfViewer.RedactionMode == RedactionMode.Rect)
                    {
                        AreaMarkButton.Background = this.pdfViewer?.DesktopToolbarIconIsPressedColor;
                    }
                    else
                    {
                        AreaMarkButton.Background = Colors.Transparent;
                    }
                }
            }

            if (e.PropertyName == "IsVisible" && this.ScrollableToolbar != null)
            {
                if (this.DeleteButton != null)
                {
                    // Delete is enabled only while a mark is selected.
                    if (this.pdfViewer != null && this.pdfViewer.SelectedRedactionMark != null)
                    {
                        DeleteButton.IsEnabled = true;
                    }
                    else
                    {
                        DeleteButton.IsEnabled = false;
                    }
                }

                if (this.ApplyButton != null)
                {
                    // Apply is enabled only when the viewer holds at least one redaction mark; a
                    // null collection disables it as well.
                    if (this.pdfViewer != null && this.pdfViewer.RedactionMarks != null && this.pdfViewer.RedactionMarks.Count > 0)
                    {
                        ApplyButton.IsEnabled = true;
                    }
                    else
                    {
                        ApplyButton.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gives hover or press feedback: on Entered the item's view gets the viewer's pressed
        /// color, and any other pointer action resets it to transparent.
        /// </summary>
        private void RedactionIconsToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {
            if (e?.ToolbarItem?.Name != "RedactText" || e?.ToolbarItem?.Name != "RedactArea")
            {
                // Only views that are a Border are recolored; others are left unchanged.
                var view = e?.ToolbarItem?.View as Border;
                if (view != null && e != null && e.PointerActions == ToolbarItemPointerActions.Entered)
                {
                    // Views that have a Style keep their styled background and are never recolored
                    // here.
                    if (view?.Style == null)
                    {
                        view.BackgroundColor = pdfViewer?.MobileToolbarIconIsPressedColor;
                    }
                }
                else if (view != null)
                {
                    if (view?.Style == null)
                    {
                        view.BackgroundColor = Colors.Transparent;
                    }
                }

            }
        }

        /// <summary>
        /// Dispatches a tap by the item's Name; taps on items without a name are ignored.
        /// </summary>
        private void RedactionIconsToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            if (this.pdfViewer != null)
            {
                string? name = e.NewToolbarItem?.Name;
                if (name == null)
                {
                    return;
                }

                if (e?.NewToolbarItem?.View != null)
                {
                    // Sets the tapped view's accessibility text to its item name.
                    e.NewToolbarItem.View.SetAccessibility(name);
                }

                // RedactArea toggles between Rect and None; tapping it while Text mode is active
                // switches straight to Rect, because RedactionMode holds one value at a time.
                if (name.Equals("RedactArea"))
                {
                    if (this.pdfViewer.RedactionMode == RedactionMode.Rect)
                    {
                        this.pdfViewer.RedactionMode = RedactionMode.None;
                    }
                    else
                    {
                        this.pdfViewer.RedactionMode = RedactionMode.Rect;
                    }
                    // Both buttons are repainted after the toggle, so at most one of them shows
                    // the pressed color.
                    if (TextMarkButton != null)
                    {
                        if (this.pdfViewer.RedactionMode == RedactionMode.Text)
                        {
                            TextMarkButton.Background = this.pdfViewer?.DesktopToolbarIconIsPressedColor;
                        }
                        else
                        {
                            TextMarkButton.Background = Colors.Transparent;
                        }
                    }

                    if (AreaMarkButton != null)
                    {
                        if (this.pdfViewer.RedactionMode == RedactionMode.Rect)
                        {
                            AreaMarkButton.Background = this.pdfViewer?.DesktopToolbarIconIsPressedColor;
                        }
                        else
                        {
                            AreaMarkButton.Background = Colors.Transparent;
                        }
                    }

                    // Entering or leaving a redaction mode also clears any annotation mode, so an
                    // annotation tool and a redaction tool are not active together.
                    this.pdfViewer.AnnotationMode = AnnotationMode.None;
                }
                else if (name.Equals("RedactText"))
                {
                    // RedactText mirrors the area branch: it toggles between Text and None and
                    // repaints both buttons.
                    if (this.pdfViewer.RedactionMode == RedactionMode.Text)
                    {
                        this.pdfViewer.RedactionMode = RedactionMode.None;
                    }
                    else
                    {
                        this.pdfViewer.RedactionMode = RedactionMode.Text;
                    }
                    if (TextMarkButton != null)
                    {
                        if (this.pdfViewer.RedactionMode == RedactionMode.Text)
                        {
                            TextMarkButton.Background = this.pdfViewer?.DesktopToolbarIconIsPressedColor;
                        }
                        else
                        {
                            TextMarkButton.Background = Colors.Transparent;
                        }
                    }

                    if (AreaMarkButton != null)
                    {
                        if (this.pdfViewer.RedactionMode == RedactionMode.Rect)
                        {
                            AreaMarkButton.Background = this.pdfViewer?.DesktopToolbarIconIsPressedColor;
                        }
                        else
                        {
                            AreaMarkButton.Background = Colors.Transparent;
                        }
                    }

                    this.pdfViewer.AnnotationMode = AnnotationMode.None;
                }
                else if (name.Equals("RedactPages"))
                {
                    // RedactPages and Properties hand control to viewer dialogs and do not change
                    // the redaction mode.
                    pdfViewer.ShowRedactionPageDialog();
                }
                else if (name.Equals("Properties"))
                {
                    pdfViewer.ShowRedactionDialogMobile();
                }
                else if (name.Equals("Apply"))
                {
                    // The warning dialog is created on first use and reused on later taps.
                    if (this.pdfViewer.RedactionApplyWarningDialog == null)
                    {
                        pdfViewer.CreateRedactionApplyWarningDialog();
                    }
                    if (pdfViewer?.RedactionMarks != null)
                    {
                        // The dialog is shown only when there is at least one mark to apply; with
                        // none, the tap does nothing.
                        if (pdfViewer?.RedactionMarks.Count > 0 && this.pdfViewer.RedactionApplyWarningDialog != null)
                        {
                            // The dialog content is centered and given a fixed width of 312 before
                            // it is shown.
                            this.pdfViewer.RedactionApplyWarningDialog.BackgroundContent.VerticalOptions = LayoutOptions.Center;
                            this.pdfViewer.RedactionApplyWarningDialog.BackgroundContent.HorizontalOptions = LayoutOptions.Center;
                            this.pdfViewer.RedactionApplyWarningDialog.BackgroundContent.WidthRequest = 312;
                            pdfViewer?.ShowRedactionWarningDialog();
                        }
                    }
                }
                else if (name.Equals("Delete"))
                {
                    // Delete removes the selected mark, if any, and then re-renders the mobile
                    // redaction view so the toolbar state matches the new mark set.
                    if (this.pdfViewer.SelectedRedactionMark != null)
                    {
                        this.pdfViewer.RemoveRedactionMark(this.pdfViewer.SelectedRedactionMark);
                    }

                    if (this.pdfViewer.RedactionIconsViewMobile != null)
                    {
                        this.pdfViewer.RenderToolbarView(this.pdfViewer.RedactionIconsViewMobile, true);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the start and end fade overlays and adds them to the viewer's toolbar grid,
        /// subscribing ScrollView_ScrollChanged so scrolling toggles them; both start hidden.
        /// </summary>
        private void ScrollableIndicator()
        {
            if (this.pdfViewer != null)
            {
                // The end overlay's gradient runs from the indicator color at 0.7 of its width to
                // transparent at its left edge, so it is solid at the right and fades toward the
                // content.
                this.ScrollableIndicatorEnd = new Grid()
                {
                    WidthRequest = 80,
                    HeightRequest = 64,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 64),
                    ZIndex = 1,
                    IsVisible = false,
                    Background = new LinearGradientBrush()
                    {
                        StartPoint = new Point(0.7, 0),
                        EndPoint = new Point(0, 0),
                        GradientStops = new GradientStopCollection()
                    {
                    new GradientStop {Color = this.pdfViewer.ScrollableIndicatorColor, Offset = 0.0f},
                    new GradientStop {Color = Colors.Transparent, Offset = 1.0f}
              }
                    }
                };
                // The start overlay mirrors it: solid from the left edge to 0.3 of its width,
                // fading to transparent at the right edge.
                this.ScrollableIndicatorStart = new Grid()
                {
                    WidthRequest = 80,
                    HeightRequest = 64,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 64),
                    ZIndex = 1,
                    IsVisible = false,
                    Background = new LinearGradientBrush()
                    {
                        StartPoint = new Point(0.3, 0),
                        EndPoint = new Point(1, 0),
                        GradientStops = new GradientStopCollection()
                    {
                    new GradientStop {Color = this.pdfViewer.ScrollableIndicatorColor, Offset = 0.0f},
                    new GradientStop {Color = Colors.Transparent, Offset = 1.0f}
                  }
                    }
                };

                // Spanning three rows and using ZIndex 1 lets each overlay sit above the toolbar
                // row in the grid; the 64-unit bottom margin matches the overlay height.
                Grid.SetRowSpan(this.ScrollableIndicatorEnd, 3);
                Grid.SetRowSpan(this.ScrollableIndicatorStart, 3);
                // The scroll handler and the overlays are added only when both the grid and the
                // scrollable toolbar exist; otherwise the overlays are created but never shown.
                if (this.pdfViewer.ToolbarGridView != null && this.ScrollableToolbar != null)
                {
                    this.ScrollableToolbar.ScrollChanged += ScrollView_ScrollChanged;
                    this.pdfViewer.ToolbarGridView.Children?.Add(this.ScrollableIndicatorStart);
                    this.pdfViewer.ToolbarGridView.Children?.Add(this.ScrollableIndicatorEnd);
                }
            }
        }
        /// <summary>
        /// Updates the fade overlays from the current offset; both stay unchanged when the sender
        /// is not an SfInteractiveScrollView or the overlays are missing.
        /// </summary>
        private void ScrollView_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            var view = sender as SfInteractiveScrollView;

            if (view == null || this.ScrollableIndicatorEnd == null || this.ScrollableIndicatorStart == null)
            {
                return;
            }

            // The end overlay stays visible while more than one unit of content is left to the
            // right; with content 600 wide and a view 400 wide, the limit is 199, so an offset of
            // 150 shows it and 199.5 hides it.
            if (view.Content != null && view.Content.Width - view.Width - 1 > e.ScrollX)
            {
                this.ScrollableIndicatorEnd.IsVisible = true;
            }
            else
            {
                this.ScrollableIndicatorEnd.IsVisible = false;
            }

            // The start overlay appears once the strip has scrolled more than one unit from its
            // start.
            if (e.ScrollX > 1)
            {
                this.ScrollableIndicatorStart.IsVisible = true;
            }
            else
            {
                this.ScrollableIndicatorStart.IsVisible = false;
            }
        }
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }

        /// <summary>
        /// A hide request is overridden while a redaction mode is active or a mark is selected, so
        /// the toolbar stays on screen while redaction is in use.
        /// </summary>
        internal override void ChangeVisibility(bool isVisible)
        {
            if (this.pdfViewer != null)
            {
                if (this.pdfViewer.RedactionMode != RedactionMode.None || this.pdfViewer.SelectedRedactionMark != null)
                {
                    isVisible = true;
                }
            }

            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.IsVisible = isVisible;
            }
        }
        /// <summary>
        /// Inserts an item into the scrollable toolbar at a position and chooses its alignment from
        /// that position, then replaces the whole Items collection with the rebuilt list.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (this.ScrollableToolbar?.Items == null)
            {
                return;
            }

            var items = this.ScrollableToolbar.Items
                .OfType<SfToolbarItem>()
                .ToList();

            // leftCount is the number of Start items and rightCount is the number of Center items;
            // the position is compared against these counts in that order.
            int leftCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Start);
            int rightCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Center);

            var newItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };

            // For example, with six Start items and no others, i = 3 inserts a Start item at index
            // 3, and i = 6 fails both count checks and appends an End item at index 6.
            if (i >= 0)
            {
                if (i < leftCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Start;
                    items.Insert(i, newItem);
                }
                else if (i < rightCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Center;
                    items.Insert(i, newItem);
                }
                else
                {
                    newItem.Alignment = ToolbarItemAlignment.End;
                    items.Insert(i, newItem);
                }
            }
            else
            {
                // A negative index appends the item at the end with Center alignment.
                newItem.Alignment = ToolbarItemAlignment.Center;
                items.Add(newItem);
            }

            // Assigning a new collection, rather than changing the existing one, gives the toolbar
            // a fresh Items instance containing every item in the rebuilt order.
            this.ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(items);
        }

    }
}
