/*
 * Builds and runs the vertical more-options menu of the PDF viewer, which offers Outline,
 * Thumbnail and Print entries and optional separators. The constructor fills the icon map and
 * makes the scrollable toolbar vertical. AddItems turns a key-to-(glyph, label) map into views,
 * adds each one both to the scrollable toolbar and to the Items collection, and attaches the tap,
 * touch and long-press handlers. Taps are routed by item name to the shared SfPdfViewer, touch
 * events draw a pressed highlight, and DisposeItem detaches the handlers and tears down every
 * toolbar, after which the null-guarded members do nothing.
 */
namespace Syncfusion.Maui.PdfViewer
{
#nullable disable
    using Syncfusion.Maui.Core.Internals;
    using Syncfusion.Maui.Toolbar;
    using System.Collections.Generic;
    using System.Linq;
    
    class MoreOptionToolbarView : Toolbar
    {
        /// <summary>
        /// Owning viewer; tap actions, colors and the mobile layout visibility are all read from or
        /// written to it.
        /// </summary>
        SfPdfViewer pdfViewer;

        /// <summary>
        /// Maps an item key such as "Print" to its font glyph name and its localized label.
        /// </summary>
        internal Dictionary<string, (string, string)> ToolbarIcons = new();

        /// <summary>
        /// View that last received a touch event, kept so that its highlight can be cleared when
        /// the next touch arrives.
        /// </summary>
        private View iconView;

        /// <summary>
        /// Each localized label falls back to the English word when the lookup returns null.
        /// </summary>
        private string outlineText = SfPdfViewerResources.GetLocalizedString("Outline") ?? "Outline";
        private string printText = SfPdfViewerResources.GetLocalizedString("Print") ?? "Print";
        private string thumbnailText = SfPdfViewerResources.GetLocalizedString("Thumbnail") ?? "Thumbnail";

        public MoreOptionToolbarView(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            // Set before AddItems runs, because AddItems builds each AutomationId from this name.
            Name = "MoreOptionToolbar";
            if (ScrollableToolbar != null)
                ScrollableToolbar.Orientation = ToolbarOrientation.Vertical;
            // Items wraps this toolbar and runs alongside ScrollableToolbar.Items; AddItems keeps
            // the two in step.
            Items = new ToolbarItemCollection(this);
            ToolbarIcons.Add("Outline", (ToolbarMaterialFontName.Bookmark, outlineText));
            ToolbarIcons.Add("Print", (ToolbarMaterialFontName.Print, printText));
            ToolbarIcons.Add("Thumbnail", (ToolbarMaterialFontName.Thumbnail, thumbnailText));
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = this.Name;
                ScrollableToolbar.Background = Colors.Transparent;
            }
        }

        /// <summary>
        /// Tears down this view. Handlers are detached first, while ScrollableToolbar is still set.
        /// Then, for each of the scrollable, fixed and overlay toolbars, every SfToolbarItem that
        /// has a view is disposed, its handler is disconnected and its View is cleared, and the
        /// toolbar itself is cleared and set to null.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                this.ScrollableToolbar.Tapped -= Toolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction -= MoreOption_Touch;
                this.ScrollableToolbar.ItemLongPressed -= MoreOption_LongPressed;
            }

            if (ScrollableToolbar?.Items != null)
            {
                for (int i = 0; i < ScrollableToolbar.Items.Count; i++)
                {
                    if (ScrollableToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.View!.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }
            ScrollableToolbar?.Items?.Clear();
            ScrollableToolbar?.Children.Clear();
            ScrollableToolbar?.Clear();
            ScrollableToolbar?.Handler?.DisconnectHandler();
            ScrollableToolbar?.Dispose();
            // Once this is null, AddItems, ChangeVisibility, AddItemInToolbar and
            // EnableOrDisablePrintButton skip their work because of their null checks.
            ScrollableToolbar = null;
            if (FixedToolbar?.Items != null)
            {
                for (int i = 0; i < FixedToolbar.Items.Count; i++)
                {
                    if (FixedToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.View!.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }
            FixedToolbar?.Handler?.DisconnectHandler();
            FixedToolbar?.Items?.Clear();
            FixedToolbar?.Clear();
            FixedToolbar = null;

            if (OverlayToolbar?.Items != null)
            {
                for (int i = 0; i < OverlayToolbar.Items.Count; i++)
                {
                    if (OverlayToolbar.Items[i] is SfToolbarItem item && item.View != null)
                    {
                        item.DisposeToolBarItem();
                        item.View!.Handler?.DisconnectHandler();
                        item.View = null;
                    }
                }
            }
            OverlayToolbar?.Handler?.DisconnectHandler();
            OverlayToolbar?.Items?.Clear();
            OverlayToolbar?.Clear();
            OverlayToolbar = null;
            FixedToolbarView = null;
            // Drops the touch reference so MoreOption_Touch has no stale view to reset.
            iconView = null;
        }

        /// <summary>
        /// Handlers are attached at the end of this method and detached in DisposeItem, so each
        /// AddItems call should be matched by one DisposeItem.
        /// </summary>
        internal void AddItems(Dictionary<string, (string, string)> ToolbarIconsItems)
        {
            bool isRightToLeft = this.pdfViewer != null && this.pdfViewer.FlowDirection == FlowDirection.RightToLeft;
            foreach (var pair in ToolbarIconsItems)
            {
                // The "PageSizeSeparator" key becomes a 20-unit-high bordered divider instead of a
                // button; its tuple value is not read.
                if (pair.Key.Equals("PageSizeSeparator"))
                {
                    View separator = new Border()
                    {
                        HeightRequest = 20,
                        Stroke = Colors.Transparent,
                        Content = new SeparatorView(false)
                        {
                            Color = pdfViewer?.StampContextMenuSeparatorColor,
                            VerticalOptions = LayoutOptions.Center,
                        },
                    };
                    this.ScrollableToolbar?.Items?.Add(new SfToolbarItem()
                    {
                        View = separator,
                        Alignment = ToolbarItemAlignment.Start,
                        Name = pair.Key
                    });
                    // The same separator view is recorded in Items as well, so both collections
                    // hold one entry for each key.
                    ToolbarItem newToolbarItem = new ToolbarItem(separator, pair.Key);
                    Items?.AddExistingItem(newToolbarItem);
                }
                else
                {
                    ToolbarButtonIcon newIcon = new ToolbarButtonIcon(pair.Value.Item1,
                                                     pair.Value.Item2,
                                                     true,
                                                     ToolbarConstants.MoreOptionToolbarWidth,
                                                     ToolbarConstants.ToolBarButtonIconLabelWidthRequest);
                    this.ScrollableToolbar?.Items?.Add(new SfToolbarItem()
                    {
                        View = newIcon,
                        Alignment = ToolbarItemAlignment.Start,
                        Name = pair.Key
                    });
                    // For example, the key "Print" gives the id "MoreOptionToolbarPrint", which is
                    // used both as the AutomationId and as the screen-reader description.
                    string id = string.Concat(this.Name, pair.Key);
                    newIcon.AutomationId = id;
                    SemanticProperties.SetDescription(newIcon, id);
                    ToolbarItem newToolbarItem = new ToolbarItem(newIcon, pair.Key);
                    Items?.AddExistingItem(newToolbarItem);
                }
            }
            if (ScrollableToolbar != null)
            {
                this.ScrollableToolbar.Tapped += Toolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction += MoreOption_Touch;
                this.ScrollableToolbar.ItemLongPressed += MoreOption_LongPressed;
            }
        }

        /// <summary>
        /// Only right-to-left changes anything: it gives icons 16 units and names 12 units of right
        /// padding. A left-to-right call leaves the existing padding untouched.
        /// </summary>
        internal void ApplyFlowDirectionPadding(FlowDirection flowDirection)
        {
            if (flowDirection == FlowDirection.RightToLeft && ScrollableToolbar?.Items != null)
            {
                foreach (SfToolbarItem item in ScrollableToolbar.Items.OfType<SfToolbarItem>())
                {
                    if (item.View is ToolbarButtonIcon icon)
                    {
                        if (icon.IconLabel != null)
                        {
                            icon.IconLabel.Padding = new Thickness(0, 0, 16, 0);
                        }
                        if (icon.IconNameLabel != null)
                        {
                            icon.IconNameLabel.Padding = new Thickness(0, 0, 12, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Items are matched by exact name. A separator or any unknown name passes all three checks
        /// and does nothing.
        /// </summary>
        private void Toolbar_Tapped(object sender, ToolbarTappedEventArgs e)
        {
            string buttonType = e.NewToolbarItem?.Name!;
            // A tap that has no new item, or whose item has no name, is ignored.
            if (buttonType == null)
            {
                return;
            }

            if (e?.NewToolbarItem?.View != null)
            {
                e.NewToolbarItem.View.SetAccessibility(buttonType, "", SemanticHeadingLevel.None);
            }

            // Each action first resets AnnotationMode to None and hides the mobile more-options
            // layout, then toggles the outline or thumbnail pane, or prints.
            if (buttonType.Equals("Outline"))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                pdfViewer.IsOutlineViewVisible = !pdfViewer.IsOutlineViewVisible;
            }
            if (buttonType.Equals("Thumbnail"))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                pdfViewer.IsThumbnailViewVisible = !pdfViewer.IsThumbnailViewVisible;
            }
            if (buttonType.Equals("Print"))
            {
                pdfViewer.AnnotationMode = AnnotationMode.None;
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                pdfViewer.PrintDocument();
            }
        }

        private void MoreOption_LongPressed(object? sender, ToolbarItemLongPressedEventArgs e)
        {

        }

        /// <summary>
        /// The highlight moves from view to view: the previous view is reset, the current one is
        /// stored, and it is filled with the pressed color only while it is pressed and enabled.
        /// Any other pointer action resets it. Only views that are a Border get restyled; other
        /// views are tracked and left unchanged.
        /// </summary>
        private void MoreOption_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {
            if (iconView != null)
            {
                if (iconView is Border icon)
                {
                    icon.Background = Colors.Transparent;
                    icon.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 0 };
                }
            }

            iconView = (e?.ToolbarItem?.View);
            if (iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Pressed && iconView.IsEnabled)
            {
                if (iconView is Border icon)
                {
                    icon.Background = GetPressedColor();
                    icon.StrokeShape = GetRoundRectangle();
                }
            }
            else if (iconView != null)
            {
                if (iconView is Border icon)
                {
                    icon.Background = Colors.Transparent;
                    icon.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 0 };
                }
            }
        }

        private Microsoft.Maui.Controls.Shapes.RoundRectangle GetRoundRectangle()
        {
            return new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new CornerRadius(0) };
        }

        /// <summary>
        /// Reads the viewer's pressed color each time it is called, so a changed color takes effect
        /// on the next press.
        /// </summary>
        private Brush GetPressedColor()
        {
            return new SolidColorBrush(pdfViewer?.MobileToolbarIconIsPressedColor!);
        }

        /// <summary>
        /// Hiding also removes the scrollable toolbar from the viewer's ToolbarGridView; showing it
        /// again does not add it back here. The mobile layout's visibility is set to match.
        /// </summary>
        internal override void ChangeVisibility(bool isVisible)
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.IsVisible = isVisible;
            }

            if (pdfViewer?.ToolbarGridView != null && !isVisible)
                pdfViewer.ToolbarGridView.Children.Remove(ScrollableToolbar);
            if (pdfViewer?.MoreOptionToolbarLayoutViewMobile != null)
                pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = isVisible;
        }

        /// <summary>
        /// Rebuilds the item list with one new item at index i. The alignment depends on i: below
        /// the Start count gives Start, otherwise below the Center count gives Center, and anything
        /// else gives End. For example, with 3 Start items and 0 Center items, i = 1 is inserted as
        /// Start and i = 3 as End. A negative i appends the item as Center. i must not exceed the
        /// current count, since List.Insert rejects a larger index.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (ScrollableToolbar?.Items == null)
            {
                return;
            }
            List<SfToolbarItem> itemsCopy = ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            int startCount = itemsCopy.Count(x => x.Alignment == ToolbarItemAlignment.Start);
            int centerCount = itemsCopy.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            SfToolbarItem item = new SfToolbarItem()
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name,
            };
            if (i >= 0)
            {
                if (i < startCount)
                {
                    item.Alignment = ToolbarItemAlignment.Start;
                    itemsCopy.Insert(i, item);
                }
                else if (i < centerCount)
                {
                    item.Alignment = ToolbarItemAlignment.Center;
                    itemsCopy.Insert(i, item);
                }
                else
                {
                    item.Alignment = ToolbarItemAlignment.End;
                    itemsCopy.Insert(i, item);
                }
            }
            else
            {
                item.Alignment = ToolbarItemAlignment.Center;
                itemsCopy.Add(item);
            }
            // The collection is replaced rather than changed in place, so the toolbar receives a
            // fresh ObservableCollection.
            ScrollableToolbar.Items = new System.Collections.ObjectModel.ObservableCollection<BaseToolbarItem>(itemsCopy);
        }

        /// <summary>
        /// Does nothing when there is no item named "Print", for example after DisposeItem has run.
        /// </summary>
        internal void EnableOrDisablePrintButton(bool isEnabled)
        {
            View? printButton = ScrollableToolbar?.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == "Print")?.View;
            if (printButton != null)
                printButton.IsEnabled = isEnabled;
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect) { }
    }
}
