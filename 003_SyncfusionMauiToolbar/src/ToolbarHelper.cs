/*
 * Static helpers shared by the toolbar controls for sizing, item layout, selection, hover,
 * tooltips and teardown. Items are sorted into start, center and end groups by
 * SplitItemsByPlacement. AddLayoutChildren then creates or reuses each item's view and places it
 * in either a single-row SfToolbarLayout or a MultiRowLayout, and RemoveLayoutChildren and
 * DisposeToolbar undo that. Tooltips must be prepared with InitializeTooltip and InitializePopup
 * first, so the popup's content template returns the configured SfTooltip; ShowTooltip then sizes
 * the popup, offsets it against the item and shows the tooltip inside it. Selection and hover
 * state is kept in step between the toolbar's selection collections and each
 * DefaultToolbarItemView.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Popup;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Holds no state of its own. Every method works only on the toolbar, items, layouts, popup and
    /// tooltip passed in, so callers decide which layout and which instances are affected.
    /// </summary>
    internal static class ToolbarHelper
    {
        /// <summary>
        /// Returns the default icon width.
        /// </summary>
        internal static double GetIconWidth()
        {
            // A fixed value in device-independent units, not measured from any icon.
            return 48;
        }

        /// <summary>
        /// Gets the margin of a <see cref="IView"/>.
        /// </summary>
        internal static Thickness GetChildMargin(IView child)
        {
            // Returns the margin as the view reports it. Callers use this instead of reading
            // IView.Margin directly.
            return child.Margin;
        }

        /// <summary>
        /// Maps an item alignment to layout options. Any value outside Start, Center and End falls
        /// back to Center, the same result as an explicit Center.
        /// </summary>
        internal static LayoutOptions GetLayoutOptions(ToolbarItemAlignment itemAlignment)
        {
            return itemAlignment switch
            {
                ToolbarItemAlignment.Center => LayoutOptions.Center,
                ToolbarItemAlignment.Start => LayoutOptions.Start,
                ToolbarItemAlignment.End => LayoutOptions.End,
                _ => LayoutOptions.Center,
            };
        }

        /// <summary>
        /// Walks up the parent chain until a view has an explicit direction. For example, a view
        /// set to MatchParent inside a parent set to RightToLeft returns RightToLeft. If every
        /// ancestor up to the root is MatchParent, or a parent is not an IView, the result is
        /// LeftToRight.
        /// </summary>
        internal static FlowDirection GetEffectiveFlowDirection(IView view)
        {
            // An explicit LeftToRight or RightToLeft on the view itself wins over anything set on
            // its ancestors.
            if (view.FlowDirection != FlowDirection.MatchParent)
            {
                return view.FlowDirection;
            }

            if (view.Parent is IView parentView)
            {
                return GetEffectiveFlowDirection(parentView);
            }

            // This is reached when the chain ends without an explicit direction.
            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Updates the forward icon color.
        /// </summary>
        /// <param name="forwardIcon">Forward icon.</param>
        internal static void UpdateForwardButtonIconColor(View forwardIcon, Color forwardButtonIconColor, Color forwardButtonIconDisabledColor)
        {
            // Null views and views that are not a ToolbarIconButton are left untouched, so the
            // call is harmless before the icon exists.
            if (forwardIcon != null)
            {
                if (forwardIcon is ToolbarIconButton iconButton)
                {
                    // Enabled state picks the color. An enabled icon gets the normal color, and a
                    // disabled one gets the disabled color. The caller must call this again after
                    // IsEnabled changes.
                    iconButton.UpdateIconColor(forwardIcon.IsEnabled ? forwardButtonIconColor : forwardButtonIconDisabledColor);
                }
            }
        }

        /// <summary>
        /// Updates the backward icon color.
        /// </summary>
        /// <param name="backwardIcon">backward icon.</param>
        internal static void UpdateBackwardButtonIconColor(View backwardIcon, Color backwardButtonIconColor, Color backwardButtonIconDisabledColor)
        {
            // Same rule as the forward icon. Only a ToolbarIconButton is recolored, and the colors
            // are chosen from the view's current IsEnabled.
            if (backwardIcon != null)
            {
                if (backwardIcon is ToolbarIconButton iconButton)
                {
                    iconButton.UpdateIconColor(backwardIcon.IsEnabled ? backwardButtonIconColor : backwardButtonIconDisabledColor);
                }
            }
        }

        /// <summary>
        /// Gets the actual View from Toolbar item.
        /// </summary>
        /// <param name="toolbarItem">Toolbar item for whom need to get the view.</param>
        /// <returns>View.</returns>
        internal static View GetView(SfToolbarItem toolbarItem)
        {
            // A null item yields null, so callers must null-check the result before using it as a
            // view.
            if (toolbarItem != null)
            {
                // A user View such as a Label, Image or ProgressBar can be wrapped in a
                // CustomToolbarItemView stored in DefaultView. In that case the wrapper is what
                // sits in the layout, so the wrapper is returned rather than the inner View.
                if (toolbarItem.View != null && toolbarItem.DefaultView != null && toolbarItem.DefaultView is CustomToolbarItemView)
                {
                    return toolbarItem.DefaultView;
                }
                else if (toolbarItem.View != null)
                {
                    // Any other user View is placed in the layout directly and is returned as is.
                    return toolbarItem.View;
                }

                // With no user View this is the generated DefaultToolbarItemView. It may still be
                // null if the item has not been laid out yet.
                return toolbarItem.DefaultView;
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="TooltipPosition"/> for the given <paramref name="toolbar"/>.
        /// </summary>
        /// <param name="toolbar">Toolbar for whom need to get the position.</param>
        /// <returns><see cref="TooltipPosition"/>.</returns>
        internal static TooltipPosition GetTooltipPosition(IToolbarView toolbar)
        {
            // Translates the toolbar's tooltip setting into the SfTooltip position. This must stay
            // in step with GetPopupRelativePosition, because ShowTooltip uses both for the same
            // tooltip.
            switch (toolbar.ToolTipSettings.ToolTipPosition)
            {
                case ToolbarRelativePosition.Auto:
                    // With Auto, a vertical toolbar shows tooltips to the right of items, and a
                    // horizontal one shows them below.
                    return toolbar.Orientation == ToolbarOrientation.Vertical ? TooltipPosition.Right : TooltipPosition.Bottom;
                case ToolbarRelativePosition.Left:
                    return TooltipPosition.Left;
                case ToolbarRelativePosition.Right:
                    return TooltipPosition.Right;
                case ToolbarRelativePosition.Top:
                    return TooltipPosition.Top;
                case ToolbarRelativePosition.Bottom:
                // Bottom and any unlisted value share the Bottom result.
                default:
                    return TooltipPosition.Bottom;
            }
        }

        /// <summary>
        /// Gets the <see cref="PopupRelativePosition"/> for the given <paramref name="toolbar"/>.
        /// </summary>
        /// <param name="toolbar">Toolbar for whom need to get the position.</param>
        /// <returns><see cref="PopupRelativePosition"/>.</returns>
        internal static PopupRelativePosition GetPopupRelativePosition(IToolbarView toolbar)
        {
            // Mirrors GetTooltipPosition case for case, so the popup is placed on the same side
            // that the tooltip arrow expects.
            switch (toolbar.ToolTipSettings.ToolTipPosition)
            {
                case ToolbarRelativePosition.Auto:
                    // With Auto, vertical maps to AlignToRightOf and horizontal maps to
                    // AlignBottom, matching Right and Bottom in GetTooltipPosition.
                    return toolbar.Orientation == ToolbarOrientation.Vertical ? PopupRelativePosition.AlignToRightOf : PopupRelativePosition.AlignBottom;
                case ToolbarRelativePosition.Left:
                    return PopupRelativePosition.AlignToLeftOf;
                case ToolbarRelativePosition.Right:
                    return PopupRelativePosition.AlignToRightOf;
                case ToolbarRelativePosition.Top:
                    return PopupRelativePosition.AlignTop;
                case ToolbarRelativePosition.Bottom:
                default:
                    return PopupRelativePosition.AlignBottom;
            }
        }

        /// <summary>
        /// Builds a one-unit-thick strip along the edge of the tooltip area nearest the item, so
        /// the tooltip points back toward the item. For a 100 by 40 area: Bottom gives (0, 0, 100,
        /// 1), Top gives (0, 40, 100, 1), Left gives (100, 0, 1, 40) and Right gives (0, 0, 1, 40).
        /// </summary>
        internal static Rect GetTargetRect(Size containerRect, TooltipPosition position)
        {
            double x = 0;
            double y = 0;
            double width = containerRect.Width;
            double height = containerRect.Height;

            // Any position not listed, such as Auto, keeps the full-size rectangle at the origin.
            switch (position)
            {
                case TooltipPosition.Bottom:
                    // Target rect height is kept as one since by default the target rect height is kept as one when position is bottom.
                    height = 1;
                    break;
                case TooltipPosition.Top:
                    // Target rect height is kept as one since by default the target rect height is kept as one when position is top.
                    height = 1;
                    // For Top the strip sits on the far (bottom) edge of the area, because the
                    // tooltip is above the item.
                    y = containerRect.Height;
                    break;
                case TooltipPosition.Left:
                    // Target rect width is kept as one since by default the target rect width is kept as one when position is left.
                    width = 1;
                    // For Left the strip sits on the right edge of the area, because the tooltip
                    // is to the left of the item.
                    x = containerRect.Width;
                    break;
                case TooltipPosition.Right:
                    // Target rect width is kept as one since by default the target rect width is kept as one when position is right.
                    width = 1;
                    break;
            }

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Builds a fresh Label with the configured tooltip text color and a padding of 8 on all
        /// sides. Only the returned Label is the new view; callers must use the return value.
        /// </summary>
        internal static Label InitializeToolTipView(Label tooltipView, IToolbarView toolbar)
        {
            Label toolTipView = new Label()
            {
                TextColor = toolbar.ToolTipSettings.TextStyle.TextColor,
                Padding = 8
            };
            tooltipView = toolTipView;
            return toolTipView;
        }

        /// <summary>
        /// A null tooltip is returned unchanged and nothing is configured.
        /// </summary>
        internal static SfTooltip InitializeTooltip(SfTooltip tooltip, Label tooltipView, IToolbarView toolbar)
        {
            if (tooltip != null)
            {
                // The Label becomes the tooltip's content. ShowTooltip later adjusts the margin of
                // this content's ContentView parent.
                tooltip.Content = tooltipView;
                tooltip.Background = toolbar.ToolTipSettings.Background;
                // Inner padding is zeroed because the Label built by InitializeToolTipView already
                // carries its own padding of 8.
                tooltip.Helper.Padding = new Thickness(0);
                // TotalMinutes of a 30-minute span sets Duration to 30.
                tooltip.Duration = TimeSpan.FromMinutes(30).TotalMinutes;
            }

            return tooltip;
        }

        /// <summary>
        /// Turns the popup into a bare, transparent host for the tooltip. It gets no overlay,
        /// header, footer, animation or corners, so only the tooltip itself is visible.
        /// </summary>
        internal static SfPopup InitializePopup(SfPopup popup, SfTooltip tooltip, IToolbarView toolbar)
        {
            if (popup != null)
            {
                popup.ShowOverlayAlways = false;
                popup.ShowHeader = false;
                popup.ShowFooter = false;
                popup.AnimationMode = PopupAnimationMode.None;
                popup.PopupStyle.CornerRadius = 0;
                popup.PopupStyle.PopupBackground = Colors.Transparent;
                popup.PopupStyle.MessageBackground = Colors.Transparent;

                // The sfTooltip instance is passed into the content template because the tooltip instance is required to show the tooltip within the popup.
                popup.ContentTemplate = new DataTemplate(() => { return tooltip; });
                // This runs after the template is set, so the popup is fully configured before its
                // overlay is made input-transparent.
                ChangePopupInputTransparent(popup);
            }

            return popup;
        }

        /// <summary>
        /// Positions and shows a tooltip for one item view. The tooltip is measured first, then the
        /// popup is sized to it and placed relative to tooltipView with offsets that center it on
        /// the item, and finally the tooltip is shown in the popup. InitializeTooltip and
        /// InitializePopup must have run on these instances. Empty or null text returns without
        /// showing anything.
        /// </summary>
        internal static void ShowTooltip(string text, SfTooltip tooltip, SfPopup popup, View tooltipView, IToolbarView toolbar, bool fromMultiRow = false, double itemSpacing = 0)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // The margin goes on the ContentView that hosts the tooltip content, and only when
            // that host exists.
            if (tooltip.Content != null && tooltip.Content.Parent != null)
            {
                if (tooltip.Content.Parent is ContentView contentView)
                {
                    // The tooltip arrow is also considered into the content size. The margin for the tooltip arrow is provided to consider the tooltip arrow size precisely while aligning the tooltip if the tooltip arrow is not shown with tooltip view.
                    if ((tooltip.Position == TooltipPosition.Bottom))
                    {
                        // This reserves 7 units on the side facing the item (top when the tooltip
                        // is below).
                        contentView.Margin = new Thickness() { Top = 7 };
                    }
                    else if (tooltip.Position == TooltipPosition.Top)
                    {
                        contentView.Margin = new Thickness() { Bottom = 7 };
                    }
                    else if (tooltip.Position == TooltipPosition.Left)
                    {
                        contentView.Margin = new Thickness() { Right = 7 };
                    }
                    else
                    {
                        contentView.Margin = new Thickness() { Left = 7 };
                    }
                }
            }

            // When the sfTooltip instance still has the one by one layout bounds, they are reset to auto size.
            if (tooltip.Parent != null && tooltip.Parent is IAbsoluteLayout absoluteLayout)
            {
                // A layout bound of exactly 1 by 1 is treated as left over from an earlier
                // arrangement. Setting the size to -1 by -1 asks AbsoluteLayout to auto-size the
                // tooltip before it is measured.
                Rect currentBounds = absoluteLayout.GetLayoutBounds(tooltip);
                if (currentBounds.Width == 1 && currentBounds.Height == 1)
                {
                    AbsoluteLayout.SetLayoutBounds(tooltip, new Rect(0, 0, -1, -1));
                }
            }

            // The tooltip is measured with unbounded space, so its desired size is its natural
            // size, including the content margin set above.
            tooltip.Measure(double.PositiveInfinity, double.PositiveInfinity);
            var desiredSize = tooltip.DesiredSize;

            // If tooltip desired size is 0, then we don't need to show the tooltip.
            if (desiredSize.Height > 0 && desiredSize.Width > 0)
            {
                double y = 0;
                double x = 0;
                // The item's own desired size is the reference that the tooltip is centered
                // against.
                var width = tooltipView.DesiredSize.Width;
                var height = tooltipView.DesiredSize.Height;

                if (fromMultiRow)
                {
                    // In multi-row layouts the item's margins are taken off so that centering uses
                    // the visible item box. For example, 60 wide with 4 on each side gives 52.
                    height -= tooltipView.Margin.VerticalThickness;
                    width -= tooltipView.Margin.HorizontalThickness;

                    if (toolbar.IsRTL)
                    {
                        // This negates width: 52 becomes -52. Every later centering formula then
                        // works with the negated value.
                        width -= 2 * width;

                        // This is not needed for Top position, because the offset is already calculated in platform side for other platforms.
                        if (toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Left ||
                            toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Right ||
                            (toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Auto && toolbar.Orientation == ToolbarOrientation.Vertical))
                        {
                            // For side tooltips in right-to-left multi-row layouts, the negated
                            // width also becomes the starting horizontal offset.
                            x = width;
                        }
                    }
                }

                // The tooltip view is aligned based on the tooltip position.
                if (toolbar.Orientation == ToolbarOrientation.Horizontal)
                {
                    // For Left or Right tooltips on a horizontal toolbar, the tooltip is centered
                    // vertically on the item.
                    if (toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Left
                          || toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Right)
                    {
                        if (height < desiredSize.Height)
                        {
                            // If the tooltip is taller than the item, the offset is negative so it
                            // overhangs equally above and below. Item 30 and tooltip 50 give y =
                            // -10.
                            y = -((desiredSize.Height - height) / 2);
                        }
                        else
                        {
                            // If the item is taller, the offset is positive and truncated to whole
                            // units. Item 45 and tooltip 30 give y = 7.
                            y = (int)((height - desiredSize.Height) / 2);
                        }
                    }
                    else
                    {
                        if (width < desiredSize.Width)
                        {
                            // Other positions center horizontally. Item 40 and tooltip 100 give x
                            // = -30.
                            x = -((desiredSize.Width - width) / 2);
                        }
                        else
                        {
                            // Item 120 and tooltip 100 give x = 10. The cast drops any fraction,
                            // so 10.5 becomes 10.
                            x = (int)((width - desiredSize.Width) / 2);
                        }
                    }
                }
                else
                {
                    // On a vertical toolbar, Top and Bottom tooltips are centered horizontally.
                    // Every other setting, including Auto, is centered vertically.
                    if (toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Top
                        || toolbar.ToolTipSettings.ToolTipPosition == ToolbarRelativePosition.Bottom)
                    {
                        if (width < desiredSize.Width)
                        {
                            x = -((desiredSize.Width - width) / 2);
                        }
                        else
                        {
                            x = (int)((width - desiredSize.Width) / 2);
                        }
                    }
                    else
                    {
                        // This comparison uses the item's unadjusted desired height, while both
                        // offsets use the possibly margin-reduced height.
                        if (tooltipView.DesiredSize.Height < desiredSize.Height)
                        {
                            y = -((desiredSize.Height - height) / 2);
                        }
                        else
                        {
                            y = (int)((height - desiredSize.Height) / 2);
                        }
                    }
                }

                // The while showing the tooltip, sfPopup is not invalidated when its height and width is same as previous.
                // Therefore, if the current popup HeightRequest or WidthRequest is not same as the new HeightRequest and WidthRequest then the popup arrange update is forcefully requested.
                popup.HeightRequest = desiredSize.Height;
                popup.WidthRequest = desiredSize.Width;
                // Whether the popup was already open is read before ShowRelativeToView. An
                // already-open popup is then refreshed so that the new size and offset take
                // effect.
                bool requestArrangeUpdate = popup.IsOpen;
                // The popup is anchored to the item view, on the side chosen by
                // GetPopupRelativePosition, with the centering offsets applied.
                popup.ShowRelativeToView(tooltipView, GetPopupRelativePosition(toolbar), x, y);
                if (requestArrangeUpdate)
                {
                    popup.Refresh();
                }

                // The pointer strip is built on the tooltip's own size, so it lies on the edge of
                // the popup content that faces the item.
                var targetRect = GetTargetRect(desiredSize, GetTooltipPosition(toolbar));
                // The tooltip fills the whole popup area starting at its origin, and the strip
                // built above marks the target edge.
                tooltip.Show(new Rect(0, 0, desiredSize.Width, desiredSize.Height), targetRect, true);
            }
        }

        /// <summary>
        /// Applies a click on toolbarItem to the toolbar's selection state and to the item views'
        /// visual selection. Multiple mode toggles membership in SelectedItems. Single and
        /// SingleDeselect work on SelectedToolbarItem, and only these two modes raise the
        /// selection-changed event.
        /// </summary>
        internal static void UpdateItemSelection(SfToolbarItem? toolbarItem, SfToolbarItem? previousToolbarItem, IToolbarView toolbar)
        {
            // Nothing happens without a toolbar, an item, or at least one view on the item.
            if (toolbar == null || toolbarItem == null || (toolbarItem.DefaultView == null && toolbarItem.View == null))
            {
                return;
            }

            // The visual state only exists on generated DefaultToolbarItemView instances. Custom
            // views give null here, and the Multiple-mode toggle then relies on list membership
            // alone.
            DefaultToolbarItemView? view = toolbarItem.DefaultView as DefaultToolbarItemView;
            DefaultToolbarItemView? previousView = previousToolbarItem?.DefaultView as DefaultToolbarItemView;

            var selectedItems = toolbar?.SelectedItems;
            var selectedToolbarItems = toolbar?.SelectedToolbarItem;
            // A snapshot is taken before any change, so the event can report the old selection
            // next to the new one.
            List<SfToolbarItem>? previouslySelectedItems = selectedToolbarItems != null ? new List<SfToolbarItem>(selectedToolbarItems) : null;
            bool isSelected = selectedItems?.Contains(toolbarItem) ?? false;

            switch (toolbar?.SelectionMode)
            {
                case ToolbarSelectionMode.Multiple:
                    {
                        // Do not allow multiple selection for overlay toolbar items.
                        if (toolbarItem.OverlayToolbar != null)
                        {
                            break;
                        }

                        // When a generated view exists, removal needs both list membership and the
                        // view's IsSelected flag. In every other case the item is added.
                        if (view != null ? isSelected && view.IsSelected : isSelected)
                        {
                            selectedItems?.Remove(toolbarItem);
                        }
                        else
                        {
                            selectedItems?.Add(toolbarItem);
                        }

                        break;
                    }

                case ToolbarSelectionMode.Single:
                    {
                        // Single mode always ends with the clicked item in the list. The previous
                        // item is removed first, so normally only one remains.
                        if (previousToolbarItem != null)
                        {
                            selectedToolbarItems?.Remove(previousToolbarItem);
                        }

                        selectedToolbarItems?.Add(toolbarItem);
                        previousToolbarItem = toolbarItem;

                        // The previous view loses its selected look before the new one gains it.
                        // This matters when both are the same view, which ends up selected.
                        UpdateViewSelection(previousView, view);
                        break;
                    }

                case ToolbarSelectionMode.SingleDeselect:
                    {
                        // There is some selection exist. so clear the selection before set a selection for the current view.
                        if (previousToolbarItem != null)
                        {
                            selectedToolbarItems?.Remove(previousToolbarItem);
                        }

                        // Apply the selection when
                        // the selected item count is 0 and the current item is overlay toolbar item or the previously selected view and current view are the same but the previous is not selected.
                        if (selectedToolbarItems?.Count == 0 && (toolbarItem.OverlayToolbar != null || previousToolbarItem != toolbarItem || previousView?.IsSelected == false))
                        {
                            selectedToolbarItems?.Add(toolbarItem);
                        }

                        // Is the previous item is selected then clear selection.
                        if (previousToolbarItem == toolbarItem && previousView?.IsSelected == true)
                        {
                            previousView?.ClearSelection();
                        }
                        else
                        {
                            UpdateViewSelection(previousView!, view!); // No need for hover since its simply cleared when we click the view in single deselect mode.
                        }

                        break;
                    }
            }

            // Copies are passed so that event handlers cannot change the toolbar's collections
            // through the arguments.
            if (toolbar?.SelectionMode != ToolbarSelectionMode.Multiple)
            {
                toolbar?.InvokeSelectionChangedEvent(selectedToolbarItems != null ? new List<SfToolbarItem>(selectedToolbarItems) : null, previouslySelectedItems != null ? new List<SfToolbarItem>(previouslySelectedItems) : null);
            }
        }

        /// <summary>
        /// Realises the template and casts the result to View. A template whose root is not a View
        /// throws InvalidCastException.
        /// </summary>
        internal static View CreateTemplateView(DataTemplate template, object? details)
        {
            var view = (View)template.CreateContent();
            // A binding context set by the template is kept. The item details are applied only
            // when none was set.
            if (view.BindingContext == null && details != null)
            {
                view.BindingContext = details;
            }

            return view;
        }

        /// <summary>
        /// Applies a new separator thickness along the toolbar's main axis, then asks the
        /// containing layouts to measure again. Views other than SeparatorView are ignored.
        /// </summary>
        internal static void UpdateSeparatorView(View view, double thickness)
        {
            if (view is not SeparatorView separatorView)
            {
                return;
            }

            // On a horizontal toolbar the thickness is the separator's width. Otherwise, including
            // when the separator has no toolbar, it becomes the height.
            if (separatorView.Toolbar?.Orientation == ToolbarOrientation.Horizontal)
            {
                separatorView.WidthRequest = thickness;
                separatorView.Measure(thickness, separatorView.Height);
            }
            else
            {
                separatorView.HeightRequest = thickness;
                separatorView.Measure(separatorView.Width, thickness);
            }

            // The main layout is invalidated first so that the new thickness is included in the
            // item measurements.
            separatorView.Toolbar?.ToolbarLayout?.InvalidateLayoutMeasure();
            if (separatorView.Toolbar is SfToolbar sfToolbar)
            {
                if (sfToolbar.OverflowMode != ToolbarItemOverflowMode.None)
                {
                    // MultiRow overflow re-measures the multi-row layout. Other active overflow
                    // modes recompute on size change. None needs nothing further.
                    if (sfToolbar.OverflowMode == ToolbarItemOverflowMode.MultiRow)
                    {
                        MultiRowLayout? multiRowLayout = sfToolbar.MultiRowLayout;
                        multiRowLayout?.InvalidateMeasure();
                    }
                    else
                    {
                        sfToolbar.UpdateOnSizeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Prepares items for rebuilding in a multi-row layout. A CustomToolbarItemView wrapper
        /// with a live handler is detached and forgotten, and every separator's default view is
        /// dropped, so the next AddLayoutChildren creates fresh ones. DefaultToolbarItemView
        /// instances are left in place.
        /// </summary>
        internal static void ClearMultiRowChildren(IEnumerable<BaseToolbarItem> items)
        {
            foreach (var item in items)
            {
                if (item is SfToolbarItem toolbarItem && toolbarItem.DefaultView != null)
                {
                    if (toolbarItem.DefaultView is CustomToolbarItemView defaultView
                        && defaultView.Handler != null)
                    {
                        // The handler is cleared before the reference is dropped, so the wrapper
                        // is disconnected from its platform view rather than just orphaned.
                        defaultView.Handler = null;
                        toolbarItem.DefaultView = null;
                    }
                }
                else if (item is SeparatorToolbarItem separatorItem && separatorItem.DefaultView != null)
                {
                    separatorItem.DefaultView = null;
                }
            }
        }

        /// <summary>
        /// Like ClearMultiRowChildren, but limited to separators. Item views are kept.
        /// </summary>
        internal static void ClearMultiRowSeparatorDefaultViews(IEnumerable<BaseToolbarItem> items)
        {
            foreach (var item in items)
            {
                if (item is SeparatorToolbarItem separatorItem && separatorItem.DefaultView != null)
                {
                    separatorItem.DefaultView = null;
                }
            }
        }

        /// <summary>
        /// Hit-tests a point against item views that are direct children of view, and returns the
        /// first match in collection order, or null.
        /// </summary>
        internal static SfToolbarItem? GetSelectedToolbarItem(Point selectedPoint, IToolbarView toolbar, View view, bool fromMultiRowLayout = false)
        {
            // Leading and trailing items are searched only when at least one exists. The search
            // covers ToolbarItems, then LeadingItems, then TrailingItems.
            if (toolbar != null && HasLeadingOrTrailingItems(toolbar))
            {
                // If ToolbarItems is null, the whole chain is null and the method returns null,
                // even when leading or trailing items exist.
                var allItems = toolbar.ToolbarItems?
                    .Concat(toolbar.LeadingItems ?? Enumerable.Empty<BaseToolbarItem>())
                    .Concat(toolbar.TrailingItems ?? Enumerable.Empty<BaseToolbarItem>())
                    .OfType<SfToolbarItem>();

                // GetView picks the view that actually sits in the layout, so a wrapped Label is
                // tested through its wrapper.
                return allItems?.FirstOrDefault(
                    x => GetView(x) is View itemView &&
                         itemView.Parent == view &&
                         IsValidItemView(itemView, selectedPoint, toolbar, fromMultiRowLayout));
            }

            return toolbar?.ToolbarItems?
                .OfType<SfToolbarItem>()
                .FirstOrDefault(
                    x => GetView(x) is View itemView &&
                         itemView.Parent == view &&
                         IsValidItemView(itemView, selectedPoint, toolbar, fromMultiRowLayout));
        }

        /// <summary>
        /// True when either side collection is non-null and has at least one element. An empty
        /// collection counts as none.
        /// </summary>
        internal static bool HasLeadingOrTrailingItems(IToolbarView toolbar)
        {
            return (toolbar.LeadingItems != null && toolbar.LeadingItems.Any()) ||
                   (toolbar.TrailingItems != null && toolbar.TrailingItems.Any());
        }

        /// <summary>
        /// Moves the hover highlight to toolbarItem inside one layout. The first hovered view found
        /// is cleared, and the item is highlighted only if its generated view is a child of that
        /// layout. A null item just clears. When both layouts are given, only toolbarLayout is
        /// used.
        /// </summary>
        internal static void UpdateItemHover(SfToolbarItem? toolbarItem, MultiRowLayout? multirowLayout = null, SfToolbarLayout? toolbarLayout = null)
        {
            if (toolbarLayout != null)
            {
                // Only the first hovered view is cleared, so the code expects at most one hovered
                // view per layout.
                toolbarLayout.OfType<DefaultToolbarItemView>().FirstOrDefault(x => x.IsHovered)?.ClearHover();
                if (toolbarLayout.Contains((toolbarItem?.DefaultView as DefaultToolbarItemView)!) && toolbarItem?.DefaultView is DefaultToolbarItemView defaultView)
                {
                    defaultView.UpdateHover();
                }

                // The early return stops the multi-row layout from also being processed.
                return;
            }

            if (multirowLayout != null)
            {
                multirowLayout.OfType<DefaultToolbarItemView>().FirstOrDefault(x => x.IsHovered)?.ClearHover();
                if (multirowLayout.Contains((toolbarItem?.DefaultView as DefaultToolbarItemView)!) && toolbarItem?.DefaultView is DefaultToolbarItemView defaultView)
                {
                    defaultView.UpdateHover();
                }
            }
        }

        /// <summary>
        /// Unlike UpdateItemHover, the new view is highlighted without checking that it belongs to
        /// this group layout.
        /// </summary>
        internal static void UpdateGroupItemHover(SfToolbarItem? toolbarItem, ToolbarGroupLayout toolbarLayout)
        {
            toolbarLayout.OfType<DefaultToolbarItemView>().FirstOrDefault(x => x.IsHovered)?.ClearHover();
            (toolbarItem?.DefaultView as DefaultToolbarItemView)?.UpdateHover();
        }

        /// <summary>
        /// Sorts items by Alignment into the three collections, creating each one only when its
        /// first item arrives. Collections passed in are appended to, not cleared. Null items and
        /// alignments other than Start, Center and End are skipped. items must not be null.
        /// </summary>
        internal static (ObservableCollection<BaseToolbarItem>? leadingItems,
                       ObservableCollection<BaseToolbarItem>? centerItems,
                       ObservableCollection<BaseToolbarItem>? trailingItems)
            SplitItemsByPlacement(IEnumerable<BaseToolbarItem>? items,
                                  ObservableCollection<BaseToolbarItem>? leadingItems,
                                  ObservableCollection<BaseToolbarItem>? centerItems,
                                  ObservableCollection<BaseToolbarItem>? trailingItems)
        {
            // The null-forgiving operator only silences the compiler. Looping over a null sequence
            // still throws NullReferenceException.
            foreach (var item in items!)
            {
                if (item != null)
                {
                    if (item.Alignment == ToolbarItemAlignment.Start)
                    {
                        leadingItems ??= new ObservableCollection<BaseToolbarItem>();
                        leadingItems.Add(item);
                    }
                    else if (item.Alignment == ToolbarItemAlignment.Center)
                    {
                        centerItems ??= new ObservableCollection<BaseToolbarItem>();
                        centerItems.Add(item);
                    }
                    else if (item.Alignment == ToolbarItemAlignment.End)
                    {
                        trailingItems ??= new ObservableCollection<BaseToolbarItem>();
                        trailingItems.Add(item);
                    }
                }
            }

            return (leadingItems, centerItems, trailingItems);
        }

        /// <summary>
        /// Ensures each item has a view in the given layout. Existing views are reused when they
        /// are not already children, and missing ones are created. Label, Image and ProgressBar are
        /// wrapped in a CustomToolbarItemView. Other custom views are added directly, items with no
        /// View get a DefaultToolbarItemView, and separators get a SeparatorView. When a layout is
        /// given, multirowLayout is the one used and toolbarLayout is the fallback.
        /// </summary>
        internal static void AddLayoutChildren(IEnumerable<BaseToolbarItem> items, IToolbarView toolbar, MultiRowLayout? multirowLayout = null, SfToolbarLayout? toolbarLayout = null)
        {
            if (toolbar == null)
            {
                return;
            }

            foreach (BaseToolbarItem item in items)
            {
                if (item is SfToolbarItem toolbarItem)
                {
                    if (toolbarItem.View != null)
                    {
                        // A view that is already a child of the target layout is skipped, so
                        // calling this again does not add duplicates.
                        if (!IsContains(toolbarItem.View, multirowLayout, toolbarLayout))
                        {
                            // Only these three view types are wrapped. Any other custom View goes
                            // straight into the layout.
                            if (toolbarItem.View is Label || toolbarItem.View is Image || toolbarItem.View is ProgressBar)
                            {
                                if (toolbarItem.DefaultView != null)
                                {
                                    // An existing wrapper is reused and is added only if it is not
                                    // already present.
                                    if (!IsContains(toolbarItem.DefaultView, multirowLayout, toolbarLayout))
                                    {
                                        if (multirowLayout != null)
                                        {
                                            AddInLayout(toolbarItem.DefaultView, multirowLayout);
                                        }
                                        else
                                        {
                                            AddInLayout(toolbarItem.DefaultView, null, toolbarLayout);
                                        }
                                    }
                                }
                                else
                                {
                                    // The wrapper is created once and kept in DefaultView. GetView
                                    // then returns it in place of the inner View.
                                    toolbarItem.DefaultView = new CustomToolbarItemView(toolbarItem, toolbar);

                                    if (multirowLayout != null)
                                    {
                                        AddInLayout(toolbarItem.DefaultView, multirowLayout);
                                    }
                                    else
                                    {
                                        AddInLayout(toolbarItem.DefaultView, null, toolbarLayout);
                                    }
                                }
                            }
                            else
                            {
                                if (multirowLayout != null)
                                {
                                    // Directly added custom views take their direction from the
                                    // layout's IsRTL instead of inheriting it.
                                    toolbarItem.View.FlowDirection = multirowLayout.IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                                    AddInLayout(toolbarItem.View, multirowLayout);
                                }
                                else
                                {
                                    if (toolbarLayout != null)
                                    {
                                        toolbarItem.View.FlowDirection = toolbarLayout.IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                                    }

                                    AddInLayout(toolbarItem.View, null, toolbarLayout);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A generated view that is already in the layout is kept as is, with no
                        // rebuild.
                        if (toolbarItem.DefaultView != null && IsContains(toolbarItem.DefaultView, multirowLayout, toolbarLayout))
                        {
                            continue;
                        }

                        // The old view's IsSelected is copied, so a rebuilt item keeps its
                        // selection when a new DefaultToolbarItemView is created here.
                        DefaultToolbarItemView? previousItemView = toolbarItem.DefaultView as DefaultToolbarItemView;

                        // Any previous generated view that is not a child of this layout is
                        // replaced here.
                        toolbarItem.DefaultView = new DefaultToolbarItemView(toolbarItem, toolbar)
                        {
                            IsSelected = previousItemView?.IsSelected ?? false
                        };

                        if (multirowLayout != null)
                        {
                            AddInLayout(toolbarItem.DefaultView, multirowLayout);
                        }
                        else
                        {
                            AddInLayout(toolbarItem.DefaultView, null, toolbarLayout);
                        }
                    }
                }
                else if (item is SeparatorToolbarItem separatorItem)
                {
                    if (separatorItem.DefaultView != null)
                    {
                        if (!IsContains(separatorItem.DefaultView, multirowLayout, toolbarLayout))
                        {
                            if (multirowLayout != null)
                            {
                                AddInLayout(separatorItem.DefaultView, multirowLayout);
                            }
                            else
                            {
                                AddInLayout(separatorItem.DefaultView, null, toolbarLayout);
                            }
                        }
                    }
                    else
                    {
                        // A new SeparatorView is created for separators that have none, for
                        // example after ClearMultiRowSeparatorDefaultViews.
                        separatorItem.DefaultView = new SeparatorView(separatorItem, toolbar, true);
                        if (multirowLayout != null)
                        {
                            AddInLayout(separatorItem.DefaultView, multirowLayout);
                        }
                        else
                        {
                            AddInLayout(separatorItem.DefaultView, null, toolbarLayout);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs RemoveLayoutChildren over every item collection the toolbar exposes, including
        /// overflow and selected items. Null collections are skipped.
        /// </summary>
        internal static void DisposeToolbar(IToolbarView toolbar)
        {
            if (toolbar == null)
            {
                return;
            }

            if (toolbar.ToolbarItems != null)
            {
                // No layout is passed, so IsContains is false inside RemoveLayoutChildren.
                // DisposeToolBarItem still runs on every item, and MoreItemView and separator
                // DefaultView references are cleared.
                RemoveLayoutChildren(toolbar.ToolbarItems);
            }

            if (toolbar.LeadingItems != null)
            {
                RemoveLayoutChildren(toolbar.LeadingItems);
            }

            if (toolbar.CenterItems != null)
            {
                RemoveLayoutChildren(toolbar.CenterItems);
            }

            if (toolbar.TrailingItems != null)
            {
                RemoveLayoutChildren(toolbar.TrailingItems);
            }

            if (toolbar.ToolbarView?.MoreItems != null)
            {
                RemoveLayoutChildren(toolbar.ToolbarView.MoreItems);
            }

            if (toolbar.SelectedItems != null)
            {
                RemoveLayoutChildren(toolbar.SelectedItems);
            }
        }

        /// <summary>
        /// Routes a click to the selection logic for the current mode. Multiple goes straight to
        /// UpdateItemSelection; the other modes work through the toolbar's SelectedItem property.
        /// </summary>
        internal static void UpdateToolbarSelection(IToolbarView toolbar, SfToolbarItem toolbarItem)
        {
            if (toolbar == null || toolbarItem == null)
            {
                return;
            }

            if (toolbar.SelectionMode == ToolbarSelectionMode.Multiple)
            {
                // Multiple mode toggles the clicked item, using the toolbar's previous item only
                // for reference.
                ToolbarHelper.UpdateItemSelection(toolbarItem, toolbar.PreviousSelectedItem, toolbar);
            }
            else
            {
                switch (toolbar.SelectionMode)
                {
                    case ToolbarSelectionMode.Single when toolbar.SelectedItem == toolbarItem: // When deselect is not allowed, No need to modify the SelectedItems in case of click the already selected item.
                        // Clicking the already selected item in Single mode changes nothing, but
                        // still raises the event with the same list as both the new and the old
                        // selection.
                        toolbar.InvokeSelectionChangedEvent(toolbar.SelectedToolbarItem, toolbar.SelectedToolbarItem);
                        break;
                    case ToolbarSelectionMode.SingleDeselect when toolbar.SelectedItem == toolbarItem: // When deselect is allowed, then SelectedItem is cleared from SelectedItems.
                        // Clicking the already selected item in SingleDeselect mode clears the
                        // selection.
                        toolbar.SelectedItem = null;
                        break;
                    default:
                        // Any other click, including Single or SingleDeselect on a different item,
                        // makes the clicked item the selection.
                        toolbar.SelectedItem = toolbarItem;
                        break;
                }
            }
        }

        /// <summary>
        /// Backs out of nested overlay toolbars. Each overlay updates its popup with false, hides
        /// itself and resets its back icon, then recurses into its parent. On reaching the
        /// SfToolbar, every item overlay is hidden and the main content is shown again. A parent of
        /// any other type ends the walk.
        /// </summary>
        internal static void ReturnMainToolbarVisibility(View toolbar)
        {
            if (toolbar is SfOverlayToolbar overlayToolbar)
            {
                overlayToolbar.UpdatePopup(false);
                overlayToolbar.IsVisible = false;
                if (overlayToolbar.BackIcon is ToolbarIconButton iconButton)
                {
                    // The touch effect is reset and disabled before the back icon is hidden.
                    iconButton.EffectsView.Reset();
                    iconButton.ShowTouchEffect = false;
                    overlayToolbar.BackIcon.IsVisible = false;
                }

                if (overlayToolbar.Parent is View parentView)
                {
                    // Recursion continues through every parent that is itself an overlay, and ends
                    // at the first non-overlay view.
                    ReturnMainToolbarVisibility(parentView);
                }
            }
            else if (toolbar is SfToolbar sfToolbar)
            {
                if (sfToolbar.Items != null)
                {
                    foreach (var item in sfToolbar.Items.OfType<SfToolbarItem>())
                    {
                        // Only overlays that have a back icon are hidden here.
                        if (item.OverlayToolbar != null && item.OverlayToolbar.BackIcon != null)
                        {
                            item.OverlayToolbar.IsVisible = false;
                            item.OverlayToolbar.BackIcon.IsVisible = false;
                        }
                    }
                }

                sfToolbar.SetMainContentVisible(true);
                // The toolbar is re-measured so that the restored main content gets laid out
                // again.
                sfToolbar.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Refreshes the overlay toolbar layout for the given available size.
        /// </summary>
        internal static void RefreshOverlayLayout(SfOverlayToolbar? overlayToolbar, Size hostAvailableSize)
        {
            if (overlayToolbar == null)
            {
                return;
            }

            // The layout gets the host's available size before it is invalidated, so the next
            // measure uses the new size.
            if (overlayToolbar.ToolbarLayout is SfToolbarLayout tbLayout)
            {
                tbLayout.UpdateAvailableSize(hostAvailableSize);
                tbLayout.InvalidateLayoutMeasure();
            }

            if (overlayToolbar.ScrollView is SfInteractiveScrollView scroll)
            {
                // The scroll view is re-measured after the layout so it picks up the new content
                // extent.
                scroll.InvalidateMeasure();
            }
        }

        /// <summary>
        /// The old view is cleared before the new one is updated. If both are the same view, it
        /// ends up selected.
        /// </summary>
        private static void UpdateViewSelection(DefaultToolbarItemView? oldView, DefaultToolbarItemView? newView)
        {
            oldView?.ClearSelection();
            newView?.UpdateSelection();
        }

        /// <summary>
        /// multirowLayout takes priority when both are given. With no layout at all the result is
        /// false, so callers treat the view as not present.
        /// </summary>
        private static bool IsContains(View view, MultiRowLayout? multirowLayout = null, SfToolbarLayout? toolbarLayout = null)
        {
            if (multirowLayout != null)
            {
                return multirowLayout.Children.Contains(view);
            }
            else if (toolbarLayout != null)
            {
                return toolbarLayout.Children.Contains(view);
            }

            return false;
        }

        /// <summary>
        /// toolbarLayout takes priority here, the reverse of IsContains. Callers pass only one
        /// layout at a time. With neither layout given, nothing is added.
        /// </summary>
        private static void AddInLayout(View view, MultiRowLayout? multirowLayout = null, SfToolbarLayout? toolbarLayout = null)
        {
            if (toolbarLayout != null)
            {
                toolbarLayout.Add(view);
            }
            else if (multirowLayout != null)
            {
                multirowLayout.Add(view);
            }
        }

        /// <summary>
        /// Uses the same priority as AddInLayout, so a view is removed from the layout it would
        /// have been added to.
        /// </summary>
        private static void RemoveFromLayout(View view, MultiRowLayout? multirowLayout = null, SfToolbarLayout? toolbarLayout = null)
        {
            if (toolbarLayout != null)
            {
                toolbarLayout.Remove(view);
            }
            else if (multirowLayout != null)
            {
                multirowLayout.Remove(view);
            }
        }

        private static bool IsValidItemView(View itemView, Point selectedPoint, IToolbarView toolbar, bool fromMultiRowLayout)
        {
            // Hidden views never match, and the point must fall inside the view's Bounds, which
            // are relative to the view's parent.
            if (toolbar == null || !itemView.IsVisible || !itemView.Bounds.Contains(selectedPoint))
            {
                return false;
            }

            // In Extended overflow an item view may sit in either layout. It matches only when its
            // parent is the layout the hit test came from.
            if (toolbar.OverflowMode == ToolbarItemOverflowMode.Extended)
            {
                return fromMultiRowLayout
                    ? itemView.Parent is MultiRowLayout
                    : itemView.Parent is SfToolbarLayout;
            }

            return true;
        }

        /// <summary>
        /// Tears down each item's views in the given layout: it disposes them, removes them from
        /// the layout, disconnects their platform handlers, and clears the item's references. The
        /// handler is disconnected only after the view has been removed. Views that are not
        /// children of the layout are left attached, but the item's MoreItemView and separator
        /// DefaultView references are still cleared.
        /// </summary>
        private static void RemoveLayoutChildren(IEnumerable<BaseToolbarItem> items, MultiRowLayout? multirowLayout = null, SfToolbarLayout? toolbarLayout = null)
        {
            foreach (BaseToolbarItem item in items)
            {
                if (item is SfToolbarItem toolbarItem)
                {
                    // The item is disposed first, whether or not any of its views are in this
                    // layout.
                    toolbarItem.DisposeToolBarItem();
                    // A user View that is directly in the layout is disconnected and unassigned,
                    // but it is not removed from the layout's children here.
                    if (toolbarItem.View != null && IsContains(toolbarItem.View, multirowLayout, toolbarLayout))
                    {
                        if (toolbarItem.View.Handler != null && toolbarItem.View.Handler.PlatformView != null)
                        {
                            toolbarItem.View.Handler.DisconnectHandler();
                        }

                        toolbarItem.View = null;
                    }
                    else
                    {
                        // If not, the wrapper or generated view returned by GetView is torn down
                        // instead.
                        View? view = GetView(toolbarItem);
                        if (view != null && IsContains(view, multirowLayout, toolbarLayout))
                        {
                            if (view is CustomToolbarItemView customToolbarItem)
                            {
                                customToolbarItem.Dispose();
                            }
                            else if (view is DefaultToolbarItemView defaultItemView)
                            {
                                defaultItemView.Dispose();
                            }

                            RemoveFromLayout(view, multirowLayout, toolbarLayout);

                            if (view.Handler != null && view.Handler.PlatformView != null)
                            {
                                view.Handler.DisconnectHandler();
                            }
                        }
                    }

                    // The overflow entry view is handled separately because it can sit in a
                    // different layout from the item's main view.
                    View? moreItemView = toolbarItem.MoreItemView;
                    if (moreItemView != null)
                    {
                        if (IsContains(moreItemView, multirowLayout, toolbarLayout))
                        {
                            if (moreItemView is MoreItemView defaultMoreItemView)
                            {
                                defaultMoreItemView.Dispose();
                            }

                            RemoveFromLayout(moreItemView, multirowLayout, toolbarLayout);

                            if (moreItemView.Handler != null && moreItemView.Handler.PlatformView != null)
                            {
                                moreItemView.Handler.DisconnectHandler();
                            }
                        }

                        if (toolbarItem.MoreItemView != null)
                        {
                            toolbarItem.MoreItemView = null;
                        }
                    }
                }
                else if (item is SeparatorToolbarItem separatorItem)
                {
                    // Separators follow the same pattern: dispose, remove, disconnect, then
                    // forget.
                    View? separatorView = separatorItem.DefaultView;

                    if (separatorView != null)
                    {
                        if (IsContains(separatorView, multirowLayout, toolbarLayout))
                        {
                            if (separatorView is SeparatorView defaultView)
                            {
                                defaultView.Dispose();
                            }

                            RemoveFromLayout(separatorView, multirowLayout, toolbarLayout);

                            if (separatorView.Handler != null && separatorView.Handler.PlatformView != null)
                            {
                                separatorView.Handler.DisconnectHandler();
                            }
                        }

                        if (separatorItem.DefaultView != null)
                        {
                            separatorItem.DefaultView = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the popup's overlay container input-transparent, so taps pass through the
        /// transparent area around the tooltip. A null popup or container is ignored.
        /// </summary>
        private static void ChangePopupInputTransparent(SfPopup popup)
        {
            if (popup?.PopupOverlayContainer != null)
            {
                popup.PopupOverlayContainer.InputTransparent = true;
            }
        }
    }
}
