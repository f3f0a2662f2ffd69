/*
 * Shows a vertical, scrollable list of two zoom mode buttons, fit to width and fit to page, that
 * set the viewer's ZoomMode when tapped and close the viewer's mobile popups. The constructor
 * builds a key-to-icon-and-label map from localized strings. AddItems then turns each entry into
 * one ToolbarButtonIcon, wraps it in an SfToolbarItem for ScrollableToolbar and in a ToolbarItem
 * for Items. Tap and pointer handlers paint the touched item's Border with the viewer's
 * ZoomModeSelectionColor. UpdateSelection repaints every item from the current ZoomMode. iconView
 * carries the last touched view between events so its highlight can be cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    internal class ZoomToolbar : Toolbar
    {
        #region Private Variables

        /// <summary>
        /// Viewer whose ZoomMode, mobile popups and selection color this toolbar reads and changes.
        /// </summary>
        private SfPdfViewer pdfViewer;
        /// <summary>
        /// View of the most recently touched item; each touch event clears its highlight before
        /// replacing it.
        /// </summary>
        private View? iconView;
        private ToolbarItem selectedToolbarItem;
        /// <summary>
        /// Overwritten for every entry in AddItems, so afterwards it holds the ToolbarItem of the
        /// last entry added.
        /// </summary>
        private ToolbarItem pdfViewerToolbarItem;
        #endregion

        #region Constructor

        internal ZoomToolbar(SfPdfViewer pdfviewer)
        {
            pdfViewer = pdfviewer;
            Name = "ZoomToolbars";
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Orientation = ToolbarOrientation.Vertical;
            }

            // Keys become the item Names that UpdateSelection and the tap handler match against,
            // so they must stay "FitToWidth" and "FitToPage".
            var ToolbarIconItem = new Dictionary<string, (string IconName, string LabelName)>();
            var fitToWidthLabel = SfPdfViewerResources.GetLocalizedString("FitToWidth");
            var fitToPageLabel = SfPdfViewerResources.GetLocalizedString("FitToPage");

            // Both entries are added only when both localized labels exist; if either lookup
            // returns null the map stays empty and the toolbar gets no buttons.
            if (fitToWidthLabel != null && fitToPageLabel != null)
            {
                ToolbarIconItem.Add("FitToWidth", (IconName: ToolbarMaterialFontName.FitToWidth, LabelName: fitToWidthLabel));
                ToolbarIconItem.Add("FitToPage", (IconName: ToolbarMaterialFontName.FitToPage, LabelName: fitToPageLabel));
            }

            AddItems(ToolbarIconItem);
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = Colors.Transparent;
                // Handlers are attached after AddItems, so building the items raises no tap or
                // touch handling.
                ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
                ScrollableToolbar.ItemTouchInteraction += ScrollableToolbar_Touch;
            }
        }

        #endregion

        #region Override Methods

        void ScrollableToolbar_Touch(object? sender, ToolbarItemTouchInteractionEventArgs e)
        {
            // Clears the previous item's highlight first, so at most one item shows the pressed
            // look from touch at a time.
            if (iconView != null)
            {
                if (iconView is Microsoft.Maui.Controls.Border border)
                {
                    border.Background = Colors.Transparent;
                    border.StrokeShape = new RoundRectangle { CornerRadius = 0 };
                }
            }

            // A null event or item leaves iconView null, and the rest of the method does nothing.
            iconView = e is not null ? e.ToolbarItem?.View : null;

            // Only Entered paints the pressed color; every other pointer action on the same item
            // clears it. Views that are not a Border are never recolored.
            if (iconView != null && e != null && e.PointerActions == ToolbarItemPointerActions.Entered && pdfViewer != null)
            {
                if (iconView is Border border)
                {
                    border.Background = GetPressedColor();
                    border.StrokeShape = GetRoundRectangle();
                }
            }
            else if (iconView != null)
            {
                if (iconView is Border border)
                {
                    border.Background = Colors.Transparent;
                    border.StrokeShape = new RoundRectangle { CornerRadius = 0 };
                }
            }
        }
        internal void UpdateSelection()
        {
            if (pdfViewer == null || ScrollableToolbar?.Items == null)
                return;

            // Items whose Name matches neither key, or whose ZoomMode matches neither case, end up
            // transparent. Example: with ZoomMode FitToWidth, the FitToWidth item gets
            // ZoomModeSelectionColor and FitToPage turns transparent.
            foreach (var item in ScrollableToolbar.Items.OfType<SfToolbarItem>())
            {
                if (item.View == null)
                    continue;

                bool isSelected = false;
                if (item.Name == "FitToWidth" && pdfViewer.ZoomMode == ZoomMode.FitToWidth)
                {
                    isSelected = true;
                }
                else if (item.Name == "FitToPage" && pdfViewer.ZoomMode == ZoomMode.FitToPage)
                {
                    isSelected = true;
                }

                item.View.Background = isSelected ? pdfViewer.ZoomModeSelectionColor : Colors.Transparent;
            }
        }
        void ApplySelectionColor(View icon)
        {
            icon.Background = pdfViewer?.ZoomModeSelectionColor;
        }

        void ApplyUnselectionStyle(View icon)
        {
            icon.Background = Colors.Transparent;
        }

        void SetIconTextColor(View icon, Color color)
        {
            if (icon is ToolbarButtonIcon toolbarIcon)
            {
                if (toolbarIcon.IconLabel != null)
                    toolbarIcon.IconLabel.TextColor = color;
                if (toolbarIcon.IconNameLabel != null)
                    toolbarIcon.IconNameLabel.TextColor = color;
            }
        }
        internal void AddItems(Dictionary<string, (string IconName, string LabelName)> ToolbarIconsItems)
        {
            // Read once, so a later FlowDirection change does not repad existing buttons.
            var isRTL = pdfViewer != null && pdfViewer.FlowDirection == FlowDirection.RightToLeft;

            foreach (KeyValuePair<String, (string IconName, string LabelName)> icon in ToolbarIconsItems)
            {
                ToolbarButtonIcon toolbarButtonIcon = new ToolbarButtonIcon(icon.Value.IconName, icon.Value.LabelName, true, ToolbarConstants.ListViewWidthMobile, ToolbarConstants.ToolBarButtonIconLabelWidthRequest);

                // In right-to-left layout the label padding moves to the right side: 16 for the
                // icon glyph and 12 for the name text.
                if (pdfViewer != null && isRTL)
                {
                    if (toolbarButtonIcon.IconLabel != null)
                        toolbarButtonIcon.IconLabel.Padding = new Thickness(0, 0, 16, 0);
                    if (toolbarButtonIcon.IconNameLabel != null)
                        toolbarButtonIcon.IconNameLabel.Padding = new Thickness(0, 0, 12, 0);
                }

                if (ScrollableToolbar?.Items != null)
                {
                    var baseItem = new SfToolbarItem { View = toolbarButtonIcon };
                    baseItem.Alignment = ToolbarItemAlignment.Start;
                    baseItem.Name = icon.Key;
                    ScrollableToolbar.Items.Add(baseItem);
                }

                // Example: Name "ZoomToolbars" plus key "FitToPage" gives "ZoomToolbarsFitToPage",
                // used as both automation id and screen reader description.
                string automationId = this.Name + (icon.Key);
                toolbarButtonIcon.AutomationId = automationId;
                SemanticProperties.SetDescription(toolbarButtonIcon, automationId);

                // Wraps the same ToolbarButtonIcon instance already given to the SfToolbarItem, so
                // both collections refer to one view.
                pdfViewerToolbarItem = new ToolbarItem(toolbarButtonIcon, icon.Key);
                if (icon.Key == "FitToPage")
                {
                    selectedToolbarItem = pdfViewerToolbarItem;
                    // Seeds iconView with the FitToPage view when it is a Border, so the first
                    // touch event clears that view's background.
                    iconView = pdfViewerToolbarItem.View is Microsoft.Maui.Controls.Border ? pdfViewerToolbarItem.View as Microsoft.Maui.Controls.Border : null;
                }


                Items?.AddExistingItem(pdfViewerToolbarItem);
            }
        }

        void ScrollableToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            var toolBarItemName = e.NewToolbarItem?.Name;
            // Taps on items with no Name are ignored; names other than the two keys fall through
            // both branches without effect.
            if (toolBarItemName == null || pdfViewer == null)
                return;

            if (e?.NewToolbarItem?.View != null)
            {
                e.NewToolbarItem.View.SetAccessibility(toolBarItemName, "", SemanticHeadingLevel.None);
            }

            // Closes the more-options, page-settings and zoom-mode popups and the outline before
            // switching mode, then hides the top toolbar's zoom view so the picker is dismissed by
            // the choice.
            if (toolBarItemName.Equals("FitToPage"))
            {
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                if (pdfViewer.PageSettingsLayoutViewMobile != null)
                    pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (pdfViewer.ZoomModeViewMobile != null)
                    pdfViewer.ZoomModeViewMobile.IsVisible = false;
                pdfViewer.IsOutlineViewVisible = false;
                pdfViewer.ZoomMode = ZoomMode.FitToPage;
                if (pdfViewer.TopToolbarMobile != null)
                {
                    if (pdfViewer.TopToolbarMobile.ZoomView?.View != null)
                        pdfViewer.TopToolbarMobile.ZoomView.View.IsVisible = false;
                }
                if (e != null && e.NewToolbarItem != null && e.NewToolbarItem.View != null)
                {
                    // Paints only the tapped item; the other item's background is not reset here,
                    // and UpdateSelection is the method that repaints both from ZoomMode.
                    var border = e.NewToolbarItem.View as Microsoft.Maui.Controls.Border; ;

                    if (border != null)
                    {
                        border.Background = GetPressedColor();
                        border.StrokeShape = GetRoundRectangle();
                    }
                }
            }

            // Same sequence as the FitToPage branch, differing only in the ZoomMode assigned.
            if (toolBarItemName.Equals("FitToWidth"))
            {
                if (pdfViewer.MoreOptionToolbarLayoutViewMobile != null)
                    pdfViewer.MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                if (pdfViewer.PageSettingsLayoutViewMobile != null)
                    pdfViewer.PageSettingsLayoutViewMobile.IsVisible = false;
                if (pdfViewer.ZoomModeViewMobile != null)
                    pdfViewer.ZoomModeViewMobile.IsVisible = false;
                pdfViewer.IsOutlineViewVisible = false;
                pdfViewer.ZoomMode = ZoomMode.FitToWidth;
                if (pdfViewer.TopToolbarMobile != null)
                {
                    if (pdfViewer.TopToolbarMobile.ZoomView?.View != null)
                        pdfViewer.TopToolbarMobile.ZoomView.View.IsVisible = false;
                }

                if (e != null && e.NewToolbarItem != null && e.NewToolbarItem.View != null)
                {
                    var border = e.NewToolbarItem.View as Microsoft.Maui.Controls.Border;
                    if (border != null)
                    {
                        border.Background = GetPressedColor();
                        border.StrokeShape = GetRoundRectangle();
                    }
                }
            }
        }
        /// <summary>
        /// Empty override, so visibility requests routed through the base class leave this toolbar
        /// as it is.
        /// </summary>
        internal override void ChangeVisibility(bool isVisible)
        {
        }

        /// <summary>
        /// Chooses an alignment from the insert index by comparing it with the counts of Start and
        /// Center items, then inserts into a copied list. Example: with 2 Start items and no Center
        /// items, i = 1 gives Start at index 1. With the same items, i = 2 is not below 2 or 0, so
        /// it gives End at index 2. A negative i appends a Center item. An index above the list
        /// length makes List.Insert throw ArgumentOutOfRangeException.
        /// </summary>
        internal override void AddItemInToolbar(ToolbarItem toolbarItem, int i)
        {
            var scrollableToolbar = ScrollableToolbar;
            if (scrollableToolbar?.Items == null)
                return;

            var items = scrollableToolbar.Items.OfType<SfToolbarItem>().ToList();
            var startItemCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Start);
            var centerItemCount = items.Count(x => x.Alignment == ToolbarItemAlignment.Center);

            var sfToolbarItem = new SfToolbarItem
            {
                View = toolbarItem.View,
                Name = toolbarItem.Name
            };

            if (i >= 0)
            {
                if (i < startItemCount)
                {
                    sfToolbarItem.Alignment = ToolbarItemAlignment.Start;
                    items.Insert(i, sfToolbarItem);
                }
                else if (i < centerItemCount)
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
                sfToolbarItem.Alignment = ToolbarItemAlignment.Center;
                items.Add(sfToolbarItem);
            }
            // Replaces the whole collection instead of inserting into the existing one, so the
            // reordered copy becomes the toolbar's item list.
            ScrollableToolbar.Items = new System.Collections.ObjectModel.ObservableCollection<BaseToolbarItem>(items);
        }
        /// <summary>
        /// Corner radius 0 matches the unhighlighted shape, so pressed and normal items differ only
        /// in background.
        /// </summary>
        private RoundRectangle GetRoundRectangle()
        {
            return new RoundRectangle() { CornerRadius = 0 };
        }
        /// <summary>
        /// Builds a new brush on each call from the color at that moment, so a changed
        /// ZoomModeSelectionColor shows on the next highlight.
        /// </summary>
        private Brush GetPressedColor()
        {
            return new SolidColorBrush(pdfViewer?.ZoomModeSelectionColor);
        }
        #endregion
    }
}
