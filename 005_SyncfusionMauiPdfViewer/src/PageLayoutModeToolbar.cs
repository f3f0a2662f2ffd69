/*
 * Supplies the mobile popup toolbar for switching a PDF viewer between continuous and page-by-page
 * layout, and keeps the highlight on its two items matched to the viewer's PageLayoutMode. The
 * constructor builds both items through AddItems and then hooks touch and tap events. Touch events
 * only paint a pressed highlight on the item under the pointer and clear the previous one. Taps
 * close the viewer's mobile popups and outline view and set the new mode. The item keys
 * "ContinuousPage" and "PageByPage" are the shared link between building, selection checks and tap
 * handling, so they must stay identical in every place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class PageLayoutModeToolbar : Toolbar
    {
        /// <summary>
        /// Viewer whose PageLayoutMode and selection color this toolbar reads and writes; every
        /// handler returns early or skips work when it is null.
        /// </summary>
        private SfPdfViewer pdfViewer;

        /// <summary>
        /// View of the item last touched, or of the selected item after AddItems, so the next touch
        /// event can clear its pressed look first.
        /// </summary>
        private View iconView;

        private ToolbarItem selectedToolbarItem;

        /// <summary>
        /// Wrapper for the item AddItems created most recently; it is overwritten on each pass of
        /// the loop.
        /// </summary>
        private ToolbarItem pdfViewerToolbarItem;

        /// <summary>
        /// Localized captions fall back to fixed English text when the resource lookup returns
        /// null.
        /// </summary>
        private readonly string continuousPageText = SfPdfViewerResources.GetLocalizedString("ContinuousPage") ?? "Continuous page";
        private readonly string pageByPageText = SfPdfViewerResources.GetLocalizedString("PageByPage") ?? "Page by page";

        internal PageLayoutModeToolbar(SfPdfViewer pdfviewer)
        {
            this.pdfViewer = pdfviewer;
            // Name is set before AddItems because each item's AutomationId and semantic
            // description are built as Name plus the item key.
            this.Name = "PageSettingsToolbar";
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.Orientation = ToolbarOrientation.Vertical;
            }
            Dictionary<string, (string, string)> pageLayoutToolbarItems = new Dictionary<string, (string, string)>();
            pageLayoutToolbarItems.Add("ContinuousPage", (ToolbarMaterialFontName.ContinuousPage, continuousPageText));
            pageLayoutToolbarItems.Add("PageByPage", (ToolbarMaterialFontName.SinglePage, pageByPageText));
            // Items are added before the Tapped and touch handlers are attached, so building them
            // raises no handled events.
            this.AddItems(pageLayoutToolbarItems);
            if (this.ScrollableToolbar != null)
            {
                this.ScrollableToolbar.AutomationId = this.Name;
                this.ScrollableToolbar.Background = Colors.Transparent;
                this.ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
                this.ScrollableToolbar.ItemTouchInteraction += ScrollableToolbar_Touch;
            }
        }

        /// <summary>
        /// Recolors each item from the viewer's current mode, giving the matching item the
        /// selection color and the other a transparent background. Items without a View are
        /// skipped. Any mode other than Continuous or Single leaves both items transparent.
        /// </summary>
        internal void UpdateSelection()
        {
            if (pdfViewer == null || ScrollableToolbar?.Items == null)
                return;

            foreach (var item in ScrollableToolbar.Items.OfType<SfToolbarItem>())
            {
                if (item.View != null)
                {
                    bool isSelected = false;

                    if (item.Name == "ContinuousPage" && pdfViewer.PageLayoutMode == PageLayoutMode.Continuous)
                    {
                        isSelected = true;
                    }
                    else if (item.Name == "PageByPage" && pdfViewer.PageLayoutMode == PageLayoutMode.Single)
                    {
                        isSelected = true;
                    }
                    item.View.Background = isSelected ? pdfViewer.PageLayoutModeSelectionColor : Colors.Transparent;
                }
            }
        }

        private void ApplySelectionColor(View icon)
        {
            icon.Background = pdfViewer?.PageLayoutModeSelectionColor;
        }

        private void ApplyUnselectionStyle(View icon)
        {
            icon.Background = Colors.Transparent;
        }
        /// <summary>
        /// Sets the glyph and caption label colors of a ToolbarButtonIcon; views of any other type
        /// are left unchanged.
        /// </summary>
        private void SetIconTextColor(View icon,Color color)
        {
            if (icon is ToolbarButtonIcon toolbarButtonIcon)
            {
                if (toolbarButtonIcon.IconLabel != null)
                {
                    toolbarButtonIcon.IconLabel.TextColor = color;
                }
                if (toolbarButtonIcon.IconNameLabel != null)
                {
                    toolbarButtonIcon.IconNameLabel.TextColor = color;
                }
            }
        }

        /// <summary>
        /// The previous view is reset first, so at most one item shows the pressed look at a time.
        /// On PointerPressed the new item's Border gets the selection color. Any other pointer
        /// action, such as a release, restores the transparent, square-cornered style straight
        /// away.
        /// </summary>
        private void ScrollableToolbar_Touch(object sender, ToolbarItemTouchInteractionEventArgs e)
        {
            if (iconView != null)
            {
                if (iconView is Border border )
                {
                    border.Background = Colors.Transparent;
                    border.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = 0,
                    };
                }
            }
            // Replaces the remembered view even when the new one is null, so a touch without an
            // item simply clears the tracking.
            iconView = e?.ToolbarItem?.View;
            if (iconView != null && e != null)
            {
                if (e.PointerActions == ToolbarItemPointerActions.PointerPressed)
                {
                    if (pdfViewer != null)
                    {
                        if (iconView is Border border)
                        {
                            border.Background = GetPressedColor();
                            border.StrokeShape = GetRoundRectangle();
                        }
                    }
                }
                else
                {
                    if (iconView is Border border)
                    {
                        border.Background = Colors.Transparent;
                        border.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                        {
                            CornerRadius = 0,
                        };
                    }
                }
            }
        }
        /// <summary>
        /// Gives the pressed style the same zero corner radius as the reset style, so pressing
        /// changes only the color.
        /// </summary>
        Microsoft.Maui.Controls.Shapes.RoundRectangle GetRoundRectangle()
        {
            return new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = 0,
            };
        }

        Brush GetPressedColor()
        {
            return new SolidColorBrush(pdfViewer?.PageLayoutModeSelectionColor);
        }

        /// <summary>
        /// Each dictionary entry maps an item key to a (glyph, caption) pair, which becomes a
        /// ToolbarButtonIcon. The icon goes into ScrollableToolbar as an SfToolbarItem named by the
        /// key, and a ToolbarItem wrapper around the same view goes into Items. The entry whose key
        /// matches the viewer's current mode becomes selectedToolbarItem.
        /// </summary>
        internal void AddItems(Dictionary<string, (string, string)> ToolbarIconsItems)
        {
            bool isRTL = pdfViewer != null ? pdfViewer.FlowDirection == FlowDirection.RightToLeft : false;
            foreach (KeyValuePair<string, (string, string)> item in ToolbarIconsItems)
            {
                var view = new ToolbarButtonIcon(item.Value.Item1, item.Value.Item2, true, ToolbarConstants.ListViewWidthMobile, ToolbarConstants.ToolBarButtonIconLabelWidthRequest);
                // In right-to-left layouts both labels get right-side padding of 16 and 12, so the
                // text keeps its distance from the right edge.
                if (pdfViewer != null && pdfViewer.FlowDirection == FlowDirection.RightToLeft)
                {
                    if (view.IconLabel != null) view.IconLabel.Padding = new Thickness(0, 0, 16, 0);
                    if (view.IconNameLabel != null) view.IconNameLabel.Padding = new Thickness(0, 0, 12, 0);
                }
                this.ScrollableToolbar?.Items?.Add(new SfToolbarItem () { View = view, Alignment = ToolbarItemAlignment.Start, Name=item.Key });
                // For example, key "PageByPage" gives "PageSettingsToolbarPageByPage" as both the
                // automation id and the screen-reader description.
                var id = Name + item.Key;
                view.AutomationId = id;
                view.SetValue(SemanticProperties.DescriptionProperty, id);
                pdfViewerToolbarItem = new ToolbarItem(view, item.Key);
                if (pdfViewer != null)
                {
                    if ((pdfViewer.PageLayoutMode == PageLayoutMode.Continuous && item.Key == "ContinuousPage") || 
                        pdfViewer.PageLayoutMode == PageLayoutMode.Single && item.Key == "PageByPage")
                    {
                        selectedToolbarItem = pdfViewerToolbarItem;
                        iconView = pdfViewerToolbarItem.View is Border border ? border : null;
                    }
                }
                this.Items?.AddExistingItem(pdfViewerToolbarItem);
            }
        }

        /// <summary>
        /// Taps whose item has no Name, or that arrive when no viewer is set, are ignored.
        /// </summary>
        private void ScrollableToolbar_Tapped(object sender, ToolbarTappedEventArgs e)
        {
            var key = e.NewToolbarItem?.Name;
            if (key == null || pdfViewer == null) return;
            
            if (e?.NewToolbarItem?.View != null)
            {
                e.NewToolbarItem.View.SetAccessibility(key, "", SemanticHeadingLevel.None);
            }

            // Before the mode is applied, the more-options, page-settings and zoom-mode mobile
            // popups and the outline view are hidden. This lets a single tap both choose the
            // layout and close the menu. Only the tapped view is recolored here; clearing the
            // other item is left to UpdateSelection or the popup's own visibility handler.
            if (key.Equals("ContinuousPage"))
            {
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                if (pdfViewer.PageSettingsLayoutViewMobile != null)
                    pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (pdfViewer.ZoomModeViewMobile != null)
                    pdfViewer.ZoomModeViewMobile.IsVisible = false;
                pdfViewer.IsOutlineViewVisible = false;
                pdfViewer.PageLayoutMode = PageLayoutMode.Continuous;
                if (e?.NewToolbarItem?.View != null)
                {
                    e.NewToolbarItem.View.BackgroundColor = pdfViewer.PageLayoutModeSelectionColor;
                }
            }

            if (key.Equals("PageByPage"))
            {
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                if (pdfViewer.PageSettingsLayoutViewMobile != null)
                    pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (pdfViewer.ZoomModeViewMobile != null)
                    pdfViewer.ZoomModeViewMobile.IsVisible = false;
                pdfViewer.IsOutlineViewVisible = false;
                pdfViewer.PageLayoutMode = PageLayoutMode.Single;
                if (e?.NewToolbarItem?.View != null)
                {
                    e.NewToolbarItem.View.BackgroundColor = pdfViewer.PageLayoutModeSelectionColor;
                }
            }
        }

        internal override void ChangeVisibility(bool isVisible)
        {
        }

        /// <summary>
        /// Rebuilds the item list with the new item inserted, then replaces ScrollableToolbar.Items
        /// with a new collection. The band is chosen by comparing i with the Start count, then with
        /// the Center count on its own. With the two Start items from AddItems, i = 1 becomes
        /// Start, i = 2 becomes End, and i = -1 is appended as Center.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            if (this.ScrollableToolbar?.Items == null) return;
            
            var items = this.ScrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            int startCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Start);
            int centerCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Center);
            var sfToolbarItem = new SfToolbarItem() { View = toolbarItem.View, Name = toolbarItem.Name };

            if (i >= 0)
            {
                if (i < startCount)
                {
                    sfToolbarItem.Alignment = ToolbarItemAlignment.Start;
                    // List.Insert throws ArgumentOutOfRangeException when i is greater than the
                    // current item count.
                    items.Insert(i, sfToolbarItem);
                }
                else if (i < centerCount)
                {
                    sfToolbarItem.Alignment = ToolbarItemAlignment.Center;
                    items.Insert(i, sfToolbarItem);
                }
                else
                {
                    sfToolbarItem.Alignment = ToolbarItemAlignment.End;
                    items.Insert(i, sfToolbarItem);
                }

            }
            else
            {
                sfToolbarItem.Alignment= ToolbarItemAlignment.Center;
                items.Add(sfToolbarItem);
            }
            this.ScrollableToolbar.Items = new ObservableCollection<BaseToolbarItem>(items);
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }
    }
}
