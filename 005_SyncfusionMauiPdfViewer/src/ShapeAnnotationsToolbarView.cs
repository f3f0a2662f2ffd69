/*
 * Builds the mobile shape-annotation toolbar: one overlay toolbar with a back icon and seven shape
 * buttons (line, arrow, rectangle, circle, polygon, polyline, cloud), each also added to the base
 * Items collection. Tapping a shape sets the viewer's annotation mode, creates the matching
 * secondary edit toolbar the first time and shows it. The back icon clears the mode and hides this
 * toolbar. Two gradient grids placed in the viewer's toolbar grid act as scroll indicators, and
 * their visibility follows the toolbar's visibility, scroll offset and flow direction. DisposeItem
 * unhooks the handlers, releases each item's view and nulls the toolbars.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the toolbar that contains shape pdf annotations.
    /// </summary>
    internal class ShapeAnnotationsToolbarView : Toolbar
    {
        #region Fields

        /// <summary>
        /// Owning viewer, set once in the constructor and read by every handler through the
        /// null-forgiving operator, so the handlers assume it is non-null.
        /// </summary>
        private SfPdfViewer? pdfViewer;

        /// <summary>
        /// Gradient overlays laid over the ends of the toolbar row to show that more items can be
        /// scrolled into view; DisposeItem removes them from the viewer's ToolbarGridView and nulls
        /// them.
        /// </summary>
        internal Grid? ScrollableIndicatorEnd, ScrollableIndicatorStart;

        private bool isScrollable = false;

        private double scrollX;

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here: Name and OverlayToolbar must exist before AddItems runs, because
        /// AddItems builds automation ids from Name and skips the back icon and every shape button
        /// when OverlayToolbar is null.
        /// </summary>
        public ShapeAnnotationsToolbarView(SfPdfViewer pdfviewer)
        {
            Name = "ShapeAnnotationsToolbar";
            pdfViewer = pdfviewer;
            OverlayToolbar = new SfOverlayToolbar();
            OverlayToolbar.AutomationId = Name;
            Items = new ToolbarItemCollection(this);
            // Keys serve as item names, automation-id suffixes and localization keys, and the
            // entry order fixes the button order; the back-icon key is handled separately in
            // AddItems.
            Dictionary<string, string> toolbarIconsItems = new()
            {
                {"ShapeToolbarBackIcon", ToolbarMaterialFontName.BackIcon },
                {"Line", ToolbarMaterialFontName.Line },
                {"Arrow", ToolbarMaterialFontName.Arrow },
                {"Rectangle", ToolbarMaterialFontName.Rectangle },
                {"Circle", ToolbarMaterialFontName.Circle },
                {"Polygon", ToolbarMaterialFontName.Polygon },
                {"Polyline", ToolbarMaterialFontName.Polyline },
                {"Cloud", ToolbarMaterialFontName.Cloud }
            };
            AddItems(toolbarIconsItems);
            // The toolbar background comes from the viewer's mobile toolbar colour when the
            // toolbar is built.
            OverlayToolbar.Background = pdfViewer.MobileToolbarBackgroundColor;
            OverlayToolbar.Tapped += ShapeAnnotationsToolbar_Tapped;
            OverlayToolbar.ItemTouchInteraction += ShapeAnnotationsToolbar_Touch;
            // Tooltip settings are assigned only when the viewer has them, and tooltips are then
            // placed above the items.
            if (pdfviewer.TooltipSettings != null)
            {
                OverlayToolbar.ToolTipSettings = pdfviewer.TooltipSettings;
                OverlayToolbar.ToolTipSettings.ToolTipPosition = ToolbarRelativePosition.Top;
            }

            // Lets the scroll indicators react when the toolbar gets a parent or changes
            // visibility.
            OverlayToolbar.PropertyChanged += ScrollableToolbar_PropertyChanged;
        }

        private void OverlayToolbar_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            this.scrollX = e.ScrollX;
            isScrollable = e.ScrollX >= 0;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Tears the toolbar down so that it holds no handlers or platform views. Repeated calls
        /// are harmless because every step is null-checked and the fields are left null.
        /// </summary>
        internal void DisposeItem()
        {
            // Indicators are detached from the shared toolbar grid first, while the viewer still
            // references them.
            if (pdfViewer?.ToolbarGridView != null)
            {
                pdfViewer.ToolbarGridView.Children?.Remove(ScrollableIndicatorStart);
                pdfViewer.ToolbarGridView.Children?.Remove(ScrollableIndicatorEnd);
            }

            if (OverlayToolbar != null)
            {
                // Unsubscribes each handler this class attaches to the overlay toolbar, so that
                // after disposal it no longer calls back into the viewer.
                OverlayToolbar.ScrollChanged -= ScrollView_ScrollChanged;
                OverlayToolbar.Tapped -= ShapeAnnotationsToolbar_Tapped;
                OverlayToolbar.ItemTouchInteraction -= ShapeAnnotationsToolbar_Touch;
                OverlayToolbar.PropertyChanged -= ScrollableToolbar_PropertyChanged;
            }

            // Dispose all items in ScrollableToolbar
            if (ScrollableToolbar?.Items != null)
            {
                // Items are released before the collection is cleared, since once cleared the loop
                // could no longer reach their views; items whose View is already null are skipped.
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    if (ScrollableToolbar.Items[i] is SfToolbarItem item)
                    {
                        if (item.View != null)
                        {
                            item.DisposeToolBarItem();
                            item.View.Handler?.DisconnectHandler();
                            item.View = null;
                        }
                    }
                }
            }

            // After its items are released the toolbar is emptied, its handler disconnected and
            // the reference dropped.
            ScrollableToolbar?.Items?.Clear();
            ScrollableToolbar?.Clear();
            ScrollableToolbar?.Handler?.DisconnectHandler();
            ScrollableToolbar = null;
            // FixedToolbar goes through the same steps as ScrollableToolbar: release each item
            // view, then clear, disconnect and null.
            if (FixedToolbar?.Items != null)
            {
                for (int i = 0; i < FixedToolbar.Items.Count; i++)
                {
                    if (FixedToolbar.Items[i] is SfToolbarItem item)
                    {
                        if (item.View != null)
                        {
                            item.DisposeToolBarItem();
                            item.View.Handler?.DisconnectHandler();
                            item.View = null;
                        }
                    }
                }
            }
            FixedToolbar?.Items?.Clear();
            FixedToolbar?.Clear();
            FixedToolbar?.Handler?.DisconnectHandler();
            FixedToolbar = null;
            
            // Dispose all items in OverlayToolbar (before disposing the toolbar itself)
            if (OverlayToolbar?.Items != null)
            {
                for (int i = 0; i < OverlayToolbar.Items.Count; i++)
                {
                    if (OverlayToolbar.Items[i] is SfToolbarItem item)
                    {
                        if (item.View != null)
                        {
                            item.DisposeToolBarItem();
                            item.View.Handler?.DisconnectHandler();
                            item.View = null;
                        }
                    }
                }
            }
            // The overlay toolbar is disposed and cleared, its handler disconnected and then set
            // to null so the platform view can be released.
            OverlayToolbar?.Items?.Clear();
            OverlayToolbar?.Dispose();
            OverlayToolbar?.Children.Clear();
            OverlayToolbar?.Clear();
            OverlayToolbar?.Handler?.DisconnectHandler();
            if (OverlayToolbar != null)
            {
                OverlayToolbar.Handler = null;
            }
            OverlayToolbar = null;
            FixedToolbarView = null;
            // Indicator grids are emptied and dropped last; they were already removed from the
            // viewer grid at the start.
            ScrollableIndicatorEnd?.Children.Clear();
            ScrollableIndicatorEnd?.Clear();
            ScrollableIndicatorEnd = null;
            ScrollableIndicatorStart?.Children.Clear();
            ScrollableIndicatorStart?.Clear();
            ScrollableIndicatorStart = null;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Each entry becomes a ToolbarButtonIcon built from its glyph, with automation id and
        /// semantic description set to Name plus the key, for example
        /// "ShapeAnnotationsToolbarLine".
        /// </summary>
        internal void AddItems(Dictionary<string, string> ToolbarIconsItems)
        {
            foreach (var item in ToolbarIconsItems)
            {
                ToolbarButtonIcon signatureButton = new(item.Value);
                string automationName = Name + item.Key;
                signatureButton.AutomationId = automationName;
                SemanticProperties.SetDescription(signatureButton, automationName);
                // The back entry becomes the overlay toolbar's BackIcon rather than an item, and
                // its tap is handled by its own gesture recognizer, not by the toolbar's Tapped
                // event.
                if (item.Key.Equals("ShapeToolbarBackIcon") && OverlayToolbar != null)
                {
                    OverlayToolbar.BackIcon = signatureButton;

                    TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                    tapGesture.Tapped += (object? sender, TappedEventArgs e) => 
                        TapGestureRecognizer_Tapped(sender, e);
                    OverlayToolbar.BackIcon.GestureRecognizers.Add(tapGesture);
                }
                else
                {
                    // Tablets get wider horizontal padding (24 on each side instead of 16);
                    // vertical padding is 12 in both cases.
                    signatureButton.Margin = DeviceInfo.Current.Idiom == DeviceIdiom.Tablet ? new Thickness(24, 12, 24, 12) : new Thickness(16, 12, 16, 12);
                    string localizedToolTip = GetTooltipText(item.Key);
                    // The same button view goes into two places: a right-aligned SfToolbarItem
                    // named by the key, which the Tapped handler later switches on, and a
                    // ToolbarItem added to the base Items collection.
                    OverlayToolbar?.Items?.Add(new SfToolbarItem() { View = signatureButton, Alignment = ToolbarItemAlignment.Right, Name = item.Key, ToolTipText = localizedToolTip });
                    var toolbarItem = new ToolbarItem(signatureButton, item.Key);
                    Items?.AddExistingItem(toolbarItem);
                }
            }
        }

        // Updates the visibility of scroll indicators based on toolbar visibility and parent availability. This method handles the logic for determining whether the start/end indicators should be visible based on the current flow direction and toolbar visibility state.
        private void ScrollableToolbar_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only parent and visibility changes matter here; other property changes leave the
            // indicators as they are.
            if (e.PropertyName is "Parent" or "IsVisible")
            {
                // In right-to-left layout the start indicator is shown while the toolbar is
                // visible; in left-to-right layout the end indicator is shown. Both are hidden
                // when the toolbar is missing or hidden, and nothing changes if either indicator
                // has not been created.
                if(pdfViewer!.FlowDirection == FlowDirection.RightToLeft)
                {
                    if (ScrollableIndicatorEnd != null && ScrollableIndicatorStart != null)
                    {
                        if (OverlayToolbar != null && OverlayToolbar.IsVisible)
                        {
                            ScrollableIndicatorEnd.IsVisible = false;
                            ScrollableIndicatorStart.IsVisible = true;
                        }
                        else
                        {
                            ScrollableIndicatorEnd.IsVisible = false;
                            ScrollableIndicatorStart.IsVisible = false;
                        }
                    }
                }
                else
                {
                    if (ScrollableIndicatorEnd != null && ScrollableIndicatorStart != null)
                    {
                        if (OverlayToolbar != null && OverlayToolbar.IsVisible)
                        {
                            ScrollableIndicatorEnd.IsVisible = true;
                            ScrollableIndicatorStart.IsVisible = false;
                        }
                        else
                        {
                            ScrollableIndicatorEnd.IsVisible = false;
                            ScrollableIndicatorStart.IsVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Back icon handler: clears the annotation mode, hides the more-options layout when it
        /// exists, and asks the viewer to hide this overlay toolbar only while the viewer still
        /// holds one.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            pdfViewer!.AnnotationMode = AnnotationMode.None;
            if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
            {
                pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
            }
            if (pdfViewer?.ShapeAnnotationsToolbarViewMobile?.OverlayToolbar != null)
            {
                pdfViewer.HideShapeOverLayToolbar();
            }
        }

        private void ScrollableIndicator()
        {
            ScrollableIndicatorEnd = new()
            {
                WidthRequest = 40,
                HeightRequest = 64,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 0),
                ZIndex = 1,
                IsVisible = false,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0.7, 0),
                    EndPoint = new Point(0, 0),
                    GradientStops = new GradientStopCollection()
                    {
                        new GradientStop {Color = pdfViewer!.ScrollableIndicatorColor, Offset = 0},
                        new GradientStop {Color = Colors.Transparent, Offset = 1},
                    },
                }
            };
            ScrollableIndicatorStart = new()
            {
                WidthRequest = 40,
                HeightRequest = 64,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(53, 0, 0, 0),
                ZIndex = 1,
                IsVisible = false,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0.3, 0),
                    EndPoint = new Point(1, 0),
                    GradientStops = new GradientStopCollection()
                    {
                        new GradientStop {Color = pdfViewer.ScrollableIndicatorColor, Offset = 0},
                        new GradientStop {Color = Colors.Transparent, Offset = 1},
                    },
                }
            };

            Grid.SetRowSpan(ScrollableIndicatorEnd, 3);
            Grid.SetRowSpan(ScrollableIndicatorStart, 3);
            if (pdfViewer.ToolbarGridView != null && OverlayToolbar != null && OverlayToolbar.IsVisible)
            {
                OverlayToolbar.ScrollChanged += ScrollView_ScrollChanged;
                pdfViewer.ToolbarGridView.Children?.Add(ScrollableIndicatorStart);
                pdfViewer.ToolbarGridView.Children?.Add(ScrollableIndicatorEnd);
            }
        }
        /// <summary>
        /// Ignores senders that are not SfInteractiveScrollView, and does nothing until both
        /// indicators exist.
        /// </summary>
        private void ScrollView_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            if (sender is not SfInteractiveScrollView scrollView || ScrollableIndicatorEnd == null || ScrollableIndicatorStart == null)
            {
                return;
            }

            // The end indicator stays visible while more than one unit of scrolling remains.
            // Example: content width 500 and view width 300 give 199; at ScrollX 150 it shows, and
            // at ScrollX 199 the test 199 > 199 fails and it hides.
            if (scrollView.Content != null && scrollView.Content.Width - scrollView.Width - 1 > e.ScrollX)
            {
                ScrollableIndicatorEnd.IsVisible = true;
            }
            else
            {
                ScrollableIndicatorEnd.IsVisible = false;
            }
            // The start indicator appears once the content has scrolled more than one unit from
            // its start, so ScrollX of 0 or 1 keeps it hidden.
            if (e.ScrollX > 1)
            {
                ScrollableIndicatorStart.IsVisible = true;
            }
            else
            {
                ScrollableIndicatorStart.IsVisible = false;
            }
        }

        /// <summary>
        /// Gets the localized tooltip text for the given key.
        /// </summary>
        /// <param name="name">The localization key.</param>
        /// <returns>The localized tooltip string.</returns>
        private string GetTooltipText(string name)
        {
            // The rectangle button takes its tooltip from the "Square" resource key, matching the
            // Square annotation mode it turns on.
            if (name == "Rectangle")
            {
                name = "Square";
            }
            var localized = SfPdfViewerResources.GetLocalizedString(name);
            // When no localized text is found, the key itself is shown, so a missing "Line"
            // resource gives the tooltip "Line".
            if (string.IsNullOrEmpty(localized))
            {
                localized = name;
            }
            return localized;
        }


        /// <summary>
        /// Only the Pressed pointer action paints the pressed colour; any other action on an item
        /// with a view sets the background back to transparent.
        /// </summary>
        private void ShapeAnnotationsToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {
            var button = e?.ToolbarItem?.View;
            if (button != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed)
            {
                button.BackgroundColor = pdfViewer!.MobileToolbarIconIsPressedColor;
            }
            else if (button != null)
            {
                button.BackgroundColor = Colors.Transparent;
            }
        }
        private void ShapeAnnotationsToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            // Taps on items without a name, such as null selections, are ignored before any
            // accessibility or mode change.
            var itemName = e.NewToolbarItem?.Name;
            if (itemName == null)
            {
                return;
            }
            if (e?.NewToolbarItem?.View != null)
            {
                // The tapped item's view gets its name as its accessibility text, with no heading
                // level.
                e.NewToolbarItem.View.SetAccessibility(itemName, "", SemanticHeadingLevel.None);
            }
            // Every shape branch follows one pattern: create the secondary edit toolbar on first
            // use and add it to the viewer's Toolbars once, set the annotation mode, hide
            // more-options, then render that edit toolbar.
            if (itemName.Equals("Line"))
            {
                if (pdfViewer!.LineEditToolbarViewMobile == null)
                {
                    pdfViewer.LineEditToolbarViewMobile = new LineSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.LineEditToolbarViewMobile);
                }
                pdfViewer.AnnotationMode = AnnotationMode.Line;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.LineEditToolbarViewMobile, true);
            }
            else if (itemName.Equals("Arrow"))
            {
                if (pdfViewer!.ArrowEditToolbarViewMobile == null)
                {
                    pdfViewer.ArrowEditToolbarViewMobile = new ArrowSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.ArrowEditToolbarViewMobile);
                }
                pdfViewer.AnnotationMode = AnnotationMode.Arrow;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.ArrowEditToolbarViewMobile, true);
            }
            else if (itemName.Equals("Rectangle"))
            {
                if (pdfViewer!.RectangleEditToolbarViewMobile == null)
                {
                    pdfViewer.RectangleEditToolbarViewMobile = new RectangleSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.RectangleEditToolbarViewMobile);
                }
                // The rectangle button sets AnnotationMode.Square, not a rectangle mode.
                pdfViewer.AnnotationMode = AnnotationMode.Square;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.RectangleEditToolbarViewMobile, true);
            }
            else if (itemName.Equals("Circle"))
            {
                if (pdfViewer!.CircleEditToolbarViewMobile == null)
                {
                    pdfViewer.CircleEditToolbarViewMobile = new CircleSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.CircleEditToolbarViewMobile);
                }               
                pdfViewer.AnnotationMode = AnnotationMode.Circle;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.CircleEditToolbarViewMobile, true);
            }
            else if (itemName.Equals("Polygon"))
            {
                if (pdfViewer!.PolygonEditToolbarViewMobile == null)
                {
                    pdfViewer.PolygonEditToolbarViewMobile = new PolygonSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.PolygonEditToolbarViewMobile);
                }
                 
                pdfViewer.AnnotationMode = AnnotationMode.Polygon;
                // Polygon sets the border style to Solid, so choosing it after Cloud draws solid
                // polygons again.
                pdfViewer.AnnotationSettings.Polygon.BorderStyle = BorderStyle.Solid;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.PolygonEditToolbarViewMobile, true);
            }
            else if (itemName.Equals("Polyline"))
            {
                if (pdfViewer!.PolylineEditToolbarViewMobile == null)
                {
                    pdfViewer.PolylineEditToolbarViewMobile = new PolylineSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.PolylineEditToolbarViewMobile);
                }
                pdfViewer.AnnotationMode = AnnotationMode.Polyline;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.PolylineEditToolbarViewMobile, true);
            }
            else if(itemName.Equals("Cloud"))
            {
                // Cloud has no edit toolbar of its own: it shares the polygon edit toolbar and
                // Polygon mode, and differs from Polygon only by setting the Cloudy border style.
                if (pdfViewer!.PolygonEditToolbarViewMobile == null)
                {
                    pdfViewer.PolygonEditToolbarViewMobile = new PolygonSecondaryAnnotationToolbarView(pdfViewer);
                    pdfViewer.Toolbars?.Add(pdfViewer.PolygonEditToolbarViewMobile);
                }
                pdfViewer.AnnotationSettings.Polygon.BorderStyle = BorderStyle.Cloudy;
                pdfViewer.AnnotationMode = AnnotationMode.Polygon;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                {
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }
                pdfViewer.RenderToolbarView(pdfViewer.PolygonEditToolbarViewMobile, true);
            }
        }

        #endregion

        #region Overrides

        internal override void ChangeVisibility(bool isVisible)
        {
            // Visibility is handled by the viewer, which shows or hides the shape overlay toolbar
            // itself.
            pdfViewer!.ChangeVisibilityForShapeOverlayToolbar(isVisible);
        }

        /// <summary>
        /// Rebuilds the overlay item list with one new item, whose alignment depends on index i
        /// compared against the current counts of left- and middle-aligned items.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (OverlayToolbar?.Items == null)
            {
                return;
            }

            // Works on a copy of the items; the toolbar only sees the change when the rebuilt
            // collection is assigned at the end.
            var itemList = OverlayToolbar.Items.OfType<SfToolbarItem>().ToList();

            int leftCount = itemList.Count(x => x.Alignment == ToolbarItemAlignment.Left);
            int middleCount = itemList.Count(x => x.Alignment == ToolbarItemAlignment.Middle);

            var newItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };

            // With only the right-aligned shape buttons present, both counts are 0, so any i of 0
            // or more inserts a right-aligned item at i. An i greater than the list count makes
            // List.Insert throw ArgumentOutOfRangeException.
            if (i >= 0)
            {
                if (i < leftCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Left;
                    itemList.Insert(i, newItem);
                }
                else if (i < middleCount)
                {
                    newItem.Alignment = ToolbarItemAlignment.Middle;
                    itemList.Insert(i, newItem);
                }
                else
                {
                    newItem.Alignment = ToolbarItemAlignment.Right;
                    itemList.Insert(i, newItem);
                }
            }
            else
            {
                // A negative index appends the item at the end with middle alignment.
                newItem.Alignment = ToolbarItemAlignment.Middle;
                itemList.Add(newItem);
            }

            // Assigning a new ObservableCollection replaces the toolbar's item set, so any item it
            // held but the copy lacked would be dropped.
            OverlayToolbar.Items = new ObservableCollection<BaseToolbarItem>(itemList);
        }

        #endregion

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }
    }
}
