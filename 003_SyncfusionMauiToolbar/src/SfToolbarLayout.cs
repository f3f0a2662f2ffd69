/*
 * Places, measures and hit-tests the item views of one toolbar view, either as a flat run or as
 * leading, center and trailing bands. It mirrors them by arithmetic when right-to-left is on.
 * MeasureContent records contentSize and toolbarLayoutSize, and ArrangeToolbarItems later compares
 * contentSize with the size given to UpdateAvailableSize, so a measure pass has to come before
 * each arrange. Pointer and long-press input is turned into hover, press, release and click
 * notifications, ripple, tooltip, selection and overlay-toolbar changes. AddRemoveChildren moves
 * item views in and out of the layout when space runs short. When grouping is on, item views live
 * inside ToolbarGroupLayout containers tracked by groupLayouts and itemGroupMapping instead of
 * directly in Children.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Popup;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using View = Microsoft.Maui.Controls.View;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Represents a layout manager for arranging and measuring toolbar items, including leading, center, and trailing groups.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class SfToolbarLayout : SfView, ITouchListener, ILongPressGestureListener
    {
        #region Fields

        /// <summary>
        /// Copy of the toolbar's right-to-left flag, refreshed by UpdateRTL. The layout's own
        /// FlowDirection is pinned to left-to-right, so every arrange method mirrors positions
        /// itself by reading this flag.
        /// </summary>
        internal bool IsRTL;

        /// <summary>
        /// Group containers used only while grouping is on. They are disposed and the list emptied
        /// whenever the grouping state changes, children are removed or the layout is disposed.
        /// </summary>
        private readonly List<ToolbarGroupLayout> groupLayouts = new List<ToolbarGroupLayout>();

        /// <summary>
        /// Toolbar tooltip.
        /// </summary>
        private ToolbarTooltip? toolbarTooltip;

        /// <summary>
        /// Toolbar.
        /// </summary>
        private IToolbarView? toolbar;

        /// <summary>
        /// Available size.
        /// </summary>
        private Size availableSize;

        /// <summary>
        /// Content size
        /// </summary>
        private Size contentSize;

        /// <summary>
        /// Toolbar Layout size
        /// </summary>
        private Size toolbarLayoutSize;

        /// <summary>
        /// Previous toolbar item.
        /// </summary>
        private SfToolbarItem? previousToolbarItem;

        /// <summary>
        /// Hover toolbar item.
        /// </summary>
        private SfToolbarItem? hoverToolbarItem;

        /// <summary>
        /// Default padding for toolbar.
        /// </summary>
        private double defaultPadding;

        /// <summary>
        /// Indicates that toolbar press is handled.
        /// </summary>
        private bool isPressed;

        /// <summary>
        /// Lookup from an item to the group holding its view. AddToolbarView fills it lazily, and
        /// RemoveToolbarView and ClearLayout drop entries. It is cleared together with groupLayouts
        /// so that no entry points at a disposed group.
        /// </summary>
        private readonly Dictionary<BaseToolbarItem, ToolbarGroupLayout> itemGroupMapping = new();

        /// <summary>
        /// Extra main-axis length that MeasureContent adds in grouped mode; RemoveChildren resets
        /// it to zero whenever groups are torn down.
        /// </summary>
        private double groupedSeparatorWidth;

        /// <summary>
        /// Set while UpdateLayout syncs the grouping state, so that UpdateLayout alone re-adds the children.
        /// </summary>
        private bool isLayoutUpdating;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SfToolbarLayout class with the specified toolbar view.
        /// </summary>
        /// <param name="toolbar">The toolbar view that provides layout and display configuration for the toolbar layout control. Cannot be null.</param>
        internal SfToolbarLayout(IToolbarView toolbar)
        {
            // The toolbar has to be stored before AddChildren runs, because AddChildren returns
            // without doing anything while toolbar is null.
            this.toolbar = toolbar;
            this.defaultPadding = toolbar.DefaultPadding;
            this.AddTouchListener(this);
            this.AddGestureListener(this);
            // Pinned to left-to-right so the platform does not mirror the children a second time;
            // right-to-left placement comes from IsRTL in the arrange methods.
            this.FlowDirection = FlowDirection.LeftToRight;
            this.IsRTL = toolbar.IsRTL;
            this.AddChildren();
            this.toolbarTooltip = new ToolbarTooltip(this.toolbar);
            this.DrawingOrder = DrawingOrder.BelowContentAndOnTop;
        }

        #endregion

        /// <summary>
        /// Changed only by UpdateGroupingState. It decides whether measuring, lookups, adds and
        /// removes work on Children directly or on the group containers.
        /// </summary>
        internal bool IsGroupingEnabled { get; private set; }

        #region Touch listener

        /// <summary>
        /// Handles the touch action
        /// </summary>
        /// <param name="e">Pointer event args</param>
        void ITouchListener.OnTouch(PointerEventArgs e)
        {
            // This layout's own listener acts only in ungrouped mode. HandleTouch takes the view
            // to hit-test against, so the same logic can run for a ToolbarGroupLayout, and the
            // grouped branches inside it rely on that.
            if (!this.IsGroupingEnabled)
            {
                // Passing this layout as the view means the touch point is resolved against the
                // flat children.
                this.HandleTouch(e, this);
            }
        }

        /// <summary>
        /// Handles the long press action
        /// </summary>
        /// <param name="e">LongPress event args</param>
        void ILongPressGestureListener.OnLongPress(LongPressEventArgs e)
        {
            if (!this.IsGroupingEnabled)
            {
                // In grouped mode the layout's own long-press listener does nothing;
                // HandleLongPress accepts the group view instead.
                this.HandleLongPress(e, this);
            }
        }

        /// <summary>
        /// Handles touch action.
        /// </summary>
        /// <param name="e"> Pointer Args</param>
        /// <param name="view">Touch the view.</param>
        internal void HandleTouch(PointerEventArgs e, View view)
        {
            // After DisposeToolbarLayout the toolbar is null, so late pointer events are ignored.
            if (this.toolbar == null)
            {
                return;
            }

            // toolbarItem is null when the point is over empty space or a separator region that
            // resolves to no item. The cast to ToolbarItemPointerActions relies on the two enums
            // sharing numeric values.
            var toolbarItem = ToolbarHelper.GetSelectedToolbarItem(e.TouchPoint, this.toolbar, view);
            var action = (ToolbarItemPointerActions)e.Action;
            var parent = ToolbarHelper.GetView(toolbarItem);
            // A disabled item cancels all feedback: tooltip and hover are cleared, the hover item
            // is reset, and the event is raised with a null item before returning, so no ripple,
            // press or click follows.
            if (parent is { IsEnabled: false })
            {
                this.toolbarTooltip!.UpdatePopup(null, false, 0);

                if (this.IsGroupingEnabled && view is ToolbarGroupLayout groupLayout)
                {
                   ToolbarHelper.UpdateGroupItemHover(null, groupLayout);
                }
                else
                {
                    ToolbarHelper.UpdateItemHover(null, null, this);
                }

                this.hoverToolbarItem = null;
                // hoverToolbarItem was just set to null, so the event is always raised without an
                // item here.
                this.toolbar?.InvokeTouchEvent(this.hoverToolbarItem, action);
                return;
            }

            // Initial toolbar item hovering or the first toolbar item touch.
            if (this.hoverToolbarItem == null && toolbarItem != null)
            {
                // The first item reached is reported as Entered whatever the raw action was. A
                // first Pressed therefore raises Entered, yet it still arms isPressed in the block
                // further down.
                this.hoverToolbarItem = toolbarItem;
                action = ToolbarItemPointerActions.Entered;
                this.toolbar?.InvokeTouchEvent(this.hoverToolbarItem, action);
            }
            else if (this.hoverToolbarItem != null && toolbarItem == null)
            {
                // The hovered item is captured before the field is cleared, so Exited names the
                // item being left.
                var exitedItem = this.hoverToolbarItem;
                action = ToolbarItemPointerActions.Exited;
                this.toolbar?.InvokeTouchEvent(exitedItem, action);
                this.hoverToolbarItem = null;
            }
            else if (toolbarItem != null && this.hoverToolbarItem != null)
            {
                // Both the current hit and the remembered hover are items. The event names
                // hoverToolbarItem, which only the mouse-move branch below updates, so a touch
                // that slides from one item to another keeps reporting the first item until
                // release.
                if (e.Action == PointerActions.Released || e.Action == PointerActions.Cancelled)
                {
                    action = ToolbarItemPointerActions.Released;
                    this.toolbar?.InvokeTouchEvent(this.hoverToolbarItem, action);
                }
                else if (e.Action == PointerActions.Pressed)
                {
                    action = ToolbarItemPointerActions.Pressed;
                    this.toolbar?.InvokeTouchEvent(this.hoverToolbarItem, action);
                }
                else if (e.Action == PointerActions.Moved)
                {
                    action = ToolbarItemPointerActions.Moved;
                    this.toolbar?.InvokeTouchEvent(this.hoverToolbarItem, action);
                }
            }

            // A press starts the ripple only on default item views; custom views get no ripple.
            // isPressed lets a later Released count as a click.
            if (e.Action == PointerActions.Pressed)
            {
                DefaultToolbarItemView? itemView = parent as DefaultToolbarItemView;
                if (itemView != null)
                {
                    itemView.EffectsView?.ApplyEffects(SfEffects.Ripple, RippleStartPosition.Bottom);
                }

                this.isPressed = true;
            }

            // Hover highlight and tooltip tracking run only for mouse input; touch and pen skip
            // this block.
            if (e.PointerDeviceType == PointerDeviceType.Mouse)
            {
                if (e.Action == PointerActions.Moved)
                {
                    // In grouped mode the hover is updated within the group that received the
                    // event; otherwise it is updated across the flat layout.
                    if (this.IsGroupingEnabled && view is ToolbarGroupLayout groupLayout)
                    {
                       ToolbarHelper.UpdateGroupItemHover(toolbarItem, groupLayout);
                    }
                    else
                    {
                        ToolbarHelper.UpdateItemHover(toolbarItem, null, this);
                    }

                    // The tooltip follows the item now under the mouse, and a null item hides it.
                    this.toolbarTooltip!.UpdatePopup(toolbarItem, false, 0);
                    this.hoverToolbarItem = toolbarItem;
                }
                else if (e.Action == PointerActions.Exited)
                {
                    this.toolbarTooltip!.UpdatePopup(null, false, 0);

                    if (this.IsGroupingEnabled && view is ToolbarGroupLayout groupLayout)
                    {
                       ToolbarHelper.UpdateGroupItemHover(null, groupLayout);
                    }
                    else
                    {
                        ToolbarHelper.UpdateItemHover(null, null, this);
                    }

                    this.hoverToolbarItem = null;
                }
            }

            // Exited, Cancelled and Released all end the interaction: tooltip, hover visuals and
            // the remembered hover item are cleared below.
            if (e.Action == PointerActions.Exited || e.Action == PointerActions.Cancelled || e.Action == PointerActions.Released)
            {
                // Handle release
                if (e.Action == PointerActions.Released && this.isPressed)
                {
                    // The click goes to the item under the release point, which may differ from
                    // the item that was pressed. isPressed is cleared only after a click has been
                    // handled.
                    this.OnToolbarItemClicked(toolbarItem!);
                    this.isPressed = false;
                }

                // Hiding the tooltip after the click keeps it from lingering over an item whose
                // tap may have opened an overlay.
                this.toolbarTooltip!.UpdatePopup(null, false, 0);

                if (this.IsGroupingEnabled && view is ToolbarGroupLayout groupLayout)
                {
                   ToolbarHelper.UpdateGroupItemHover(null, groupLayout);
                }
                else
                {
                    ToolbarHelper.UpdateItemHover(null, null, this);
                }

                this.hoverToolbarItem = null;
            }
        }

        /// <summary>
        /// Handles long press action.
        /// </summary>
        /// <param name="e">Long press event args.</param>
        /// <param name="view">Touch the view.</param>
        internal void HandleLongPress(LongPressEventArgs e, View view)
        {
            if (this.toolbar == null)
            {
                return;
            }

            // Long press is ignored over disabled items.
            var toolbarItem = ToolbarHelper.GetSelectedToolbarItem(e.TouchPoint, this.toolbar, view);
            var parent = ToolbarHelper.GetView(toolbarItem);
            if (parent != null && !parent.IsEnabled)
            {
                return;
            }

            // The long-press event is raised only for items that have a custom or default view.
            if (toolbarItem?.View != null || toolbarItem?.DefaultView != null)
            {
                this.toolbar?.InvokeLongPressEvent(toolbarItem);
            }

            if (toolbarItem != null)
            {
                // The tooltip is shown on long press for any item that was resolved, not only for
                // items with a view.
                this.toolbarTooltip!.UpdatePopup(toolbarItem, false, 0);
            }
        }

        #endregion

        #region Private Methods - Grouping

        internal void UpdateGroupingState(bool enableGrouping)
        {
            // A repeated call with the same state returns without doing anything, so calling it
            // every layout pass is cheap.
            if (enableGrouping == this.IsGroupingEnabled || this.toolbar == null)
            {
                return;
            }

            // Extended overflow mode never switches grouping, so the layout stays as it is in that
            // mode.
            if (this.toolbar.OverflowMode == ToolbarItemOverflowMode.Extended)
            {
                return;
            }

            var hasSeparator = IsSeparatorItem(this.toolbar.ToolbarItems);

            // The flag is set before clearing so that the nested RemoveChildren already branches
            // on the new state.
            this.IsGroupingEnabled = enableGrouping;
            // ClearLayoutChildren also detaches this layout's touch and gesture listeners and
            // disposes the tooltip. When grouping is being turned on they stay detached.
            this.ClearLayoutChildren();
            foreach (var group in this.groupLayouts)
            {
                group.Dispose();
            }

            // Both collections are emptied so that no later lookup reaches a disposed group.
            this.groupLayouts.Clear();
            this.itemGroupMapping.Clear();

            if (!enableGrouping)
            {
                // Turning grouping off restores the listeners and replaces the tooltip, because
                // the previous one was disposed by ClearLayoutChildren.
                this.AddTouchListener(this);
                this.AddGestureListener(this);
                this.toolbarTooltip = new ToolbarTooltip(this.toolbar);
            }

            // Children are rebuilt under the new state, so views go into groups or directly into
            // Children accordingly. During UpdateLayout the caller rebuilds them instead.
            if (!this.isLayoutUpdating)
            {
                this.AddChildren();
            }
        }

        /// <summary>
        /// Only grouped mode needs a rebuild; ungrouped measure and arrange read ItemSpacing again
        /// on every pass.
        /// </summary>
        internal void OnItemSpacingChanged()
        {
            if (this.IsGroupingEnabled)
            {
                this.UpdateLayout(false);
            }
        }

        internal void UpdateLayout(bool isMultiRow = false)
        {
            // The old children and placement lists are dropped before the grouping state is
            // synced, so UpdateGroupingState starts from an empty layout.
            this.RemoveChildren();

            if (this.toolbar != null)
            {
                // The flag makes UpdateGroupingState skip its own AddChildren, so children are
                // added once, below, and not twice.
                this.isLayoutUpdating = true;
                // Grouping is turned on exactly when the toolbar's liquid glass effect is enabled.
                this.UpdateGroupingState(this.toolbar.EnableLiquidGlassEffect);
                this.isLayoutUpdating = false;
            }

            // With isMultiRow true the layout is left without children after the rebuild.
            if (!isMultiRow)
            {
                this.AddChildren();
            }

            // A new measure pass is required because the set of children changed.
            this.InvalidateMeasure();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Set parent to scroll view.
        /// </summary>
        internal void SetParentToScrollView()
        {
            // For scenarios, in the LayoutTemplate mode if we have to scroll the SfToolbarLayout,
            // Then we need to reposition the SfToolbarLayout in this method.

            if (this.Parent is View view && view.Parent == null)
            {
                // The parent is reattached only when it has no parent of its own and the toolbar
                // has a scroll view.
                if (this.toolbar?.ScrollView != null)
                {
                    view.Parent = this.toolbar.ScrollView;
                }
            }
        }

        /// <summary>
        /// Invalidate layout measure.
        /// </summary>
        internal void InvalidateLayoutMeasure()
        {
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Stored as a fallback for infinite measure constraints. ArrangeToolbarItems also compares
        /// it with the measured content to choose between flat and banded placement.
        /// </summary>
        internal void UpdateAvailableSize(Size availableSize)
        {
            this.availableSize = availableSize;
        }

        /// <summary>
        /// Returns the size recorded by the last MeasureContent, not contentSize. It stays at its
        /// previous value while the layout has no children, because the early return in
        /// MeasureContent does not update it.
        /// </summary>
        internal Size GetContentSize()
        {
            return this.toolbarLayoutSize;
        }

        internal void ClearSelection()
        {
            // Only default item views are searched, and only the first selected one is cleared.
            var toolbarItemView = this.GetToolbarItemViews().OfType<DefaultToolbarItemView>().FirstOrDefault(x => x.IsSelected);
            toolbarItemView?.ClearSelection();
            // The toolbar's SelectedItem is reset only while a previous selection is recorded.
            if (this.toolbar != null && this.toolbar.PreviousSelectedItem != null)
            {
                this.toolbar.SelectedItem = null;
            }
        }

        /// <summary>
        /// Add/Remove the toolbar layout children based on maximum toolbar size.
        /// </summary>
        /// <param name="availableSize">Total width or height of toolbar.</param>
        /// <param name="moreIconSize">More icon size.</param>
        /// <param name="moreItems">More items list.</param>
        /// <returns>Returns true if more items are added.</returns>
        internal bool AddRemoveChildren(double availableSize, double moreIconSize, out List<BaseToolbarItem> moreItems)
        {
            // Walks the visible items in order and adds up their lengths along the orientation.
            // Items that fit are placed in the layout; from the first item that does not fit, that
            // item and every later one go to moreItems and are taken out of the layout. The return
            // value is true when any view actually moved in or out.
            bool isMoreItemsAdded = false;
            const double MaximumPadding = 20;
            // The total starts with a fixed 20 so some room is always kept free. Example:
            // available 300, more icon 40, spacing 8, three items 100 wide. After item 0 the total
            // is 120 (120+40 ≤ 300, fits) and becomes 128; after item 1 it is 228 (268 ≤ 300,
            // fits) and becomes 236; item 2 makes 336 > 300, so it overflows.
            double totalItemsSize = 0 + MaximumPadding;
            bool isLimitExceeded = false;

            // moreItems is always assigned, even on the early returns, to satisfy the out
            // parameter.
            moreItems = [];
            if (this.toolbar == null)
            {
                return isMoreItemsAdded;
            }

            // Negative spacing, used for equal-space layout elsewhere, counts as zero here.
            var spacing = Math.Max(0, this.toolbar.ItemSpacing);
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;

            // Only items with a visible custom or default view take part, and separators are
            // included. Hidden items are neither counted nor moved.
            var toolbarItems = this.toolbar.ToolbarItems?.Where(x => (x is SfToolbarItem toolbarItem && (toolbarItem.View?.IsVisible == true || toolbarItem.DefaultView?.IsVisible == true)) || (x is SeparatorToolbarItem separatorToolbarItem && separatorToolbarItem.DefaultView?.IsVisible == true)).ToList();
            if (toolbarItems == null)
            {
                return false;
            }

            var itemCount = toolbarItems.Count();
            for (int i = 0; i < itemCount; i++)
            {
                var toolbarItem = toolbarItems.ElementAt(i);
                var view = toolbarItem is SfToolbarItem defaultToolbarItem ? ToolbarHelper.GetView(defaultToolbarItem) : (toolbarItem as SeparatorToolbarItem)?.DefaultView;
                if (view != null)
                {
                    if (!isLimitExceeded && view.IsVisible)
                    {
                        // Views not yet measured are measured at infinite size so their natural
                        // length can be added.
                        if (view.DesiredSize.IsZero)
                        {
                            view.Measure(double.PositiveInfinity, double.PositiveInfinity);
                        }

                        // Once the limit is exceeded, lengths are no longer added; the flag alone
                        // decides the rest.
                        totalItemsSize += isHorizontal ? view.DesiredSize.Width : view.DesiredSize.Height;
                    }

                    // The more icon is reserved only when another item still follows, because the
                    // last item can use the icon's room if everything fits. isLimitExceeded stays
                    // set, so later small items cannot jump ahead of an overflowed one.
                    if (isLimitExceeded || totalItemsSize > availableSize || ((totalItemsSize + moreIconSize) > availableSize && i < itemCount - 1))
                    {
                        isLimitExceeded = true;

                        // Only views currently in the layout, directly or in a group, count as a
                        // change.
                        if (this.ContainsToolbarView(view))
                        {
                            isMoreItemsAdded = true;
                            this.RemoveToolbarView(toolbarItem, view);
                        }

                        moreItems.Add(toolbarItem);
                    }
                    else
                    {
                        // A fitting view is re-added only if it is missing, for example after it
                        // had overflowed earlier.
                        if (!this.ContainsToolbarView(view))
                        {
                            // Elements added via children remain in the base layout. We have to remove the children in group layout to avoid multiple parenting.
                            if (view.Parent is ToolbarGroupLayout toolbarGroupLayout)
                            {
                                toolbarGroupLayout.RemoveChild(view);
                            }
                            else
                            {
                                // A view still held by another layout has to be detached first, or
                                // adding it here would give it two parents.
                                if (view.Parent is Microsoft.Maui.ILayout parentLayout)
                                {
                                    View? viewToRemove = view;

                                    // A separator with no handler yet is left in its parent while
                                    // the liquid glass effect is on.
                                    if (viewToRemove is SeparatorView &&
                                        viewToRemove.Handler == null &&
                                        toolbar.EnableLiquidGlassEffect)
                                    {
                                        viewToRemove = null;
                                    }

                                    if (viewToRemove is not null)
                                    {
                                        parentLayout.Remove(viewToRemove);

                                        // Views leaving a MultiRowLayout have their Margin reset
                                        // to default before being added here.
                                        if (parentLayout is MultiRowLayout &&
                                            (viewToRemove is SeparatorView or CustomToolbarItemView or DefaultToolbarItemView))
                                        {
                                            viewToRemove.Margin = default;
                                        }
                                    }
                                }
                            }

                            // Adding a view back also counts as a change, so the caller sees true.
                            isMoreItemsAdded = true;
                            this.AddToolbarView(toolbarItem, view);
                        }

                        // Spacing is added only after items that fit, so it is counted between
                        // placed items.
                        totalItemsSize += spacing;
                    }
                }
            }

            return isMoreItemsAdded;
        }

        internal void DisposeToolbarLayout()
        {
            if (this.toolbar != null)
            {
                // Once toolbar is null, most methods in this class return early, so nothing should
                // be called on this layout after disposal.
                ToolbarHelper.DisposeToolbar(this.toolbar);
                this.toolbar = null;
            }

            foreach (var group in this.groupLayouts)
            {
                group.Dispose();
            }

            this.groupLayouts.Clear();
            this.itemGroupMapping.Clear();
            // This runs after toolbar was set to null, so the nested RemoveChildren no longer
            // clears the toolbar's placement lists.
            this.ClearLayoutChildren();
        }

        /// <summary>
        /// Clear bounds on toolbar disposing.
        /// </summary>
        internal void ClearLayoutChildren()
        {
            // These detach the listeners added in the constructor; only UpdateGroupingState
            // turning grouping off adds them back.
            this.RemoveTouchListener(this);
            this.RemoveGestureListener(this);
            if (this.toolbarTooltip != null)
            {
                // The tooltip is disposed but the field keeps the instance; UpdateGroupingState
                // replaces it when grouping is turned off.
                this.toolbarTooltip.DisposeTooltip();
            }

            if (this.previousToolbarItem != null)
            {
                this.previousToolbarItem = null;
            }

            if (this.hoverToolbarItem != null)
            {
                this.hoverToolbarItem = null;
            }

            // RemoveChildren clears the placement lists, Children and the group bookkeeping; the
            // loop and clears that follow handle any groups still listed.
            this.RemoveChildren();

            foreach (var group in this.groupLayouts)
            {
                group.Dispose();
            }

            this.groupLayouts.Clear();
            this.itemGroupMapping.Clear();
        }

        /// <summary>
        /// Update collection change for <see cref="ToolbarItems"/>.
        /// </summary>
        /// <param name="action">Collection action.</param>
        /// <param name="newItems">New item list.</param>
        /// <param name="oldItems">Old item list.</param>
        /// <param name="leadingItem">Check whether there are any leading items or not.</param>
        /// <param name="centerItem">Check whether there are any center items or not.</param>
        /// <param name="trailingItem">Check whether there are any trailing items or not.</param>
        internal void UpdateCollectionChange(NotifyCollectionChangedAction action, System.Collections.IList? newItems, System.Collections.IList? oldItems, bool leadingItem, bool centerItem, bool trailingItem)
        {
            // On Add, the new item views must not end up after trailing views. When leading or
            // trailing items exist, the target items are first taken out, the new items added, and
            // then the targets re-added after them.
            if (action == NotifyCollectionChangedAction.Add)
            {
                if (newItems?.OfType<BaseToolbarItem>().ToList() is not List<BaseToolbarItem> items)
                {
                    return;
                }

                if ((this.toolbar != null && ToolbarHelper.HasLeadingOrTrailingItems(this.toolbar)) || trailingItem)
                {
                    IEnumerable<BaseToolbarItem>? targetItems;

                    // With a leading addition the target set is all toolbar items plus trailing
                    // items; otherwise it is only the trailing items.
                    if (leadingItem)
                    {
                        targetItems = this.toolbar?.ToolbarItems?.OfType<BaseToolbarItem>()
                                      .Concat(this.toolbar.TrailingItems ?? Enumerable.Empty<BaseToolbarItem>());
                    }
                    else
                    {
                        targetItems = this.toolbar?.TrailingItems;
                    }

                    if (targetItems != null)
                    {
                        this.ClearLayout(targetItems);
                        ToolbarHelper.AddLayoutChildren(items, this.toolbar, null, this);
                        ToolbarHelper.AddLayoutChildren(targetItems, this.toolbar, null, this);
                    }
                    else
                    {
                        // No target list is available, so the new items are appended directly.
                        ToolbarHelper.AddLayoutChildren(items, this.toolbar, null, this);
                    }
                }
                else
                {
                    ToolbarHelper.AddLayoutChildren(items, this.toolbar, null, this);
                }
            }

            // Handle removal of toolbar items from the UI when the ToolbarItems collection changes.
            // The removed items are retrieved from oldItems and cleared from the toolbar layout.
            // This ensures the UI reflects the updated ToolbarItems collection, maintaining consistency with the data model.
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                if (oldItems?.OfType<BaseToolbarItem>().ToList() is not List<BaseToolbarItem> items)
                {
                    return;
                }

                // Only Add and Remove change children directly here; other actions rely on the
                // grouped rebuild below.
                this.ClearLayout(items);
            }

            // In grouped mode any change rebuilds the whole layout, because group membership
            // depends on every item's position.
            if (this.IsGroupingEnabled)
            {
                this.UpdateLayout();
            }
        }

        internal SfToolbarItem? GetPreviousSelectedItem()
        {
            return this.toolbar?.PreviousSelectedItem;
        }

        internal void UpdatePreviousSelectedItem(SfToolbarItem? previousSelectedItem)
        {
            if (this.toolbar == null)
            {
                return;
            }

            // Stored on the toolbar, not on this layout, so the selection survives layout
            // rebuilds.
            this.toolbar.PreviousSelectedItem = previousSelectedItem;
        }

        internal void UpdateRTL()
        {
            if (this.toolbar != null)
            {
                // The flag is refreshed before the views are updated, because the non-default
                // branch reads it.
                this.IsRTL = this.toolbar.IsRTL;
            }

            foreach (var view in this.GetToolbarItemViews())
            {
                if (view is DefaultToolbarItemView itemView)
                {
                    // Default item views reposition their text and icon themselves; other views
                    // receive the flow direction directly.
                    itemView.UpdateTextAndIconPosition();
                }
                else
                {
                    view.FlowDirection = this.IsRTL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }
            }
        }

        internal void InvalidateLayout()
        {
            this.InvalidateMeasure();
        }

        internal void MeasureToolbarLayout()
        {
            // Measures and arranges at the current size right away, without waiting for the next
            // layout pass.
            this.MeasureContent(this.Width, this.Height);
            this.ArrangeContent(new Rect(0, 0, this.Width, this.Height));
        }

        #endregion

        #region Override Methods
        /// <inheritdoc/>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            // With no children or after disposal the layout asks for no space.
            if (this.Children.Count == 0 || this.toolbar == null)
            {
                return default(Size);
            }

            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;
            // Infinite constraints, as inside a scroll view, fall back to the size given to
            // UpdateAvailableSize.
            var maximumWidth = double.IsFinite(widthConstraint) ? widthConstraint : this.availableSize.Width;
            var maximumHeight = double.IsFinite(heightConstraint) ? heightConstraint : this.availableSize.Height;
            double desiredWidth = 0;
            double desiredHeight = 0;
            // Padding is added once, along the main axis only.
            var padding = this.defaultPadding;
            desiredWidth = isHorizontal ? desiredWidth + padding : desiredWidth;
            desiredHeight = !isHorizontal ? desiredHeight + padding : desiredHeight;
            var space = this.toolbar.ItemSpacing >= 0 ? this.toolbar.ItemSpacing : 0;
            // Outside Extended mode the cross axis takes the whole constraint; in Extended mode it
            // grows from the children and is raised to at least 56 below.
            if (this.toolbar is { OverflowMode: not ToolbarItemOverflowMode.Extended })
            {
                if (isHorizontal)
                {
                    desiredHeight = maximumHeight;
                }
                else
                {
                    desiredWidth = maximumWidth;
                }
            }

            IEnumerable<IView> childrenToMeasure;
            if (!this.IsGroupingEnabled)
            {
                childrenToMeasure = this.Children;
            }
            else
            {
                // In grouped mode whole groups with visible children are measured, not the
                // individual item views.
                childrenToMeasure = this.groupLayouts.Where(g => g.HasVisibleChildren);
            }

            foreach (var child in childrenToMeasure)
            {
                if (child is View { IsVisible: true } childView)
                {
                    if (isHorizontal)
                    {
                        // A child with an explicit WidthRequest is offered that width; otherwise
                        // it is offered the full maximum width.
                        var widthRequest = childView.WidthRequest >= 0 ? childView.WidthRequest : maximumWidth;
                        var childSize = child.Measure(widthRequest, maximumHeight);
                        if (desiredHeight < childSize.Height)
                        {
                            desiredHeight = childSize.Height;
                        }

                        // Spacing is added after every child, including the last, so the total has
                        // one extra spacing, which is removed below when there are no bands.
                        // Example: padding 16, spacing 8, children 40 and 60 give 16+48+68 = 132,
                        // and 124 after the removal.
                        desiredWidth += childSize.Width + space;
                    }
                    else
                    {
                        // The vertical case mirrors the horizontal one, with height as the main
                        // axis.
                        var heightRequest = childView.HeightRequest >= 0 ? childView.HeightRequest : maximumHeight;
                        var childSize = child.Measure(maximumWidth, heightRequest);
                        if (desiredWidth < childSize.Width)
                        {
                            desiredWidth = childSize.Width;
                        }

                        desiredHeight += childSize.Height + space;
                    }
                }
            }

            if (this.IsGroupingEnabled)
            {
                if (isHorizontal)
                {
                    desiredWidth += this.groupedSeparatorWidth;
                }
                else
                {
                    desiredHeight += this.groupedSeparatorWidth;
                }
            }

            if (this.toolbar.OverflowMode == ToolbarItemOverflowMode.Extended)
            {
                if (isHorizontal)
                {
                    desiredHeight = Math.Max(desiredHeight, 56);
                }
                else
                {
                    desiredWidth = Math.Max(desiredWidth, 56);
                }
            }

            // With leading or trailing bands the extra spacing is kept, and the reported size is
            // at least the full constraint so the bands can spread to both edges.
            if (ToolbarHelper.HasLeadingOrTrailingItems(this.toolbar))
            {
                this.contentSize = new Size(desiredWidth, desiredHeight);
                // toolbarLayoutSize is what GetContentSize returns; contentSize is kept separately
                // for the fits-or-not test in ArrangeToolbarItems.
                this.toolbarLayoutSize = new Size(Math.Max(maximumWidth, desiredWidth), Math.Max(maximumHeight, desiredHeight));
                return this.toolbarLayoutSize;
            }
            else
            {
                desiredWidth = isHorizontal ? desiredWidth - space : desiredWidth;
                desiredHeight = !isHorizontal ? desiredHeight - space : desiredHeight;

                // Negative ItemSpacing means equal spacing, so the content takes the whole maximum
                // size whatever the children measured.
                this.contentSize = this.toolbar.ItemSpacing >= 0 ? new Size(desiredWidth, desiredHeight) : new Size(maximumWidth, maximumHeight);

                // In Extended mode, while the extended icon is visible, the main axis stretches to
                // the maximum and the cross axis keeps the measured value.
                if (this.toolbar.OverflowMode == ToolbarItemOverflowMode.Extended && this.toolbar.ItemSpacing >= 0 && this.toolbar.ToolbarView != null)
                {
                    if (this.toolbar.ToolbarView.IsExtendedIconVisible.HasValue)
                    {
                        if (this.toolbar.ToolbarView.IsExtendedIconVisible.Value)
                        {
                            this.contentSize = isHorizontal ? new Size(maximumWidth, desiredHeight) : new Size(desiredWidth, maximumHeight);
                        }
                    }
                }

                this.toolbarLayoutSize = this.contentSize;
                return this.contentSize;
            }
        }

        /// <inheritdoc/>
        protected override Size ArrangeContent(Rect bounds)
        {
            // Arrangement always reports the full bounds, whatever the items actually used.
            this.ArrangeToolbarItems(bounds);
            return bounds.Size;
        }

        #endregion

        #region Grouping Helpers

        private static bool IsSeparatorItem(IList<BaseToolbarItem>? items)
        {
            if (items == null)
            {
                return false;
            }

            // Returns false for a null list and true as soon as any separator is found.
            return items.Any(item => item is SeparatorToolbarItem);
        }

        private static double CalculateInterGroupSpacing(ToolbarGroupLayout first, ToolbarGroupLayout second, double defaultSpacing)
        {
            // A custom gap applies only between groups whose sequence indexes are next to each
            // other. The lower-indexed group's NextGroupGap is used unless it is NaN. Example:
            // indexes 2 and 3 with a gap of 12 on group 2 give 12; indexes 2 and 4 give the
            // default.
            if (Math.Abs(first.SequenceIndex - second.SequenceIndex) == 1)
            {
                var target = first.SequenceIndex < second.SequenceIndex ? first : second;
                if (!double.IsNaN(target.NextGroupGap))
                {
                    return target.NextGroupGap;
                }
            }

            return defaultSpacing;
        }

        /// <summary>
        /// Lays groups one after another from a cursor that is passed by reference, so the caller
        /// sees where the run ended. Groups fill the whole cross axis, and each one after the first
        /// is preceded by the gap for its pair.
        /// </summary>
        private static void ArrangeGroups(IList<ToolbarGroupLayout> groups, double defaultSpacing, ref double cursor, Rect bounds, bool isHorizontal, bool advancingForward)
        {
            if (groups.Count == 0)
            {
                return;
            }

            // Going backward iterates the list reversed, so the last group is placed first at the
            // edge. Example: trailing groups A(50) and B(30), end 500, spacing 10: B is placed at
            // 470, the cursor drops to 460, then A is placed at 410, which keeps A left of B.
            var enumerable = advancingForward ? groups : groups.AsEnumerable().Reverse();
            ToolbarGroupLayout? previous = null;
            foreach (var group in enumerable)
            {
                if (previous != null)
                {
                    var spacing = CalculateInterGroupSpacing(previous, group, defaultSpacing);
                    cursor += advancingForward ? spacing : -spacing;
                }

                var length = isHorizontal ? group.DesiredSize.Width : group.DesiredSize.Height;

                if (advancingForward)
                {
                    if (isHorizontal)
                    {
                        group.Arrange(new Rect(cursor, bounds.Y, length, bounds.Height));
                    }
                    else
                    {
                        group.Arrange(new Rect(bounds.X, cursor, bounds.Width, length));
                    }

                    // Going forward, the group is placed at the cursor and the cursor then moves
                    // past it.
                    cursor += length;
                }
                else
                {
                    // Going backward, the cursor moves back first so the group ends where the
                    // cursor stood.
                    cursor -= length;
                    if (isHorizontal)
                    {
                        group.Arrange(new Rect(cursor, bounds.Y, length, bounds.Height));
                    }
                    else
                    {
                        group.Arrange(new Rect(bounds.X, cursor, bounds.Width, length));
                    }
                }

                previous = group;
            }
        }

        private static double CalculateSpan(IList<ToolbarGroupLayout> groups, double defaultSpacing, bool isHorizontal)
        {
            if (groups.Count == 0)
            {
                return 0;
            }

            // The total length is the sum of each group's desired length plus the gap of every
            // adjacent pair in list order; the same gaps are used by ArrangeGroups, so the two
            // stay consistent.
            double span = 0;
            foreach (var group in groups)
            {
                span += isHorizontal ? group.DesiredSize.Width : group.DesiredSize.Height;
            }

            for (var i = 1; i < groups.Count; i++)
            {
                span += CalculateInterGroupSpacing(groups[i - 1], groups[i], defaultSpacing);
            }

            return span;
        }

        /// <summary>
        /// Splits items at separators; each separator becomes the trailing divider of the group
        /// before it. Separators with no item before them are dropped. Example: [A, S1, S2, B]
        /// yields ([A], S1) and ([B], null).
        /// </summary>
        private static IEnumerable<(IList<BaseToolbarItem> Members, SeparatorToolbarItem? TrailingDivider)> BuildGroups(IList<BaseToolbarItem> items)
        {
            List<BaseToolbarItem> current = new();

            foreach (var item in items)
            {
                if (item is SeparatorToolbarItem separator)
                {
                    if (current.Count > 0)
                    {
                        // A copy is yielded because the working list is cleared and reused for the
                        // next group.
                        yield return (current.ToList(), separator);
                        current.Clear();
                    }

                    continue;
                }

                current.Add(item);
            }

            if (current.Count > 0)
            {
                yield return (current.ToList(), null);
            }
        }

        private static void ArrangeCenterGroups(IList<ToolbarGroupLayout> groups, double defaultSpacing, double areaStart, double areaEnd, Rect bounds, bool isHorizontal, bool rtlHorizontal, bool isScrollable)
        {
            if (groups.Count == 0)
            {
                return;
            }

            // Start and end are normalised because the right-to-left caller passes them reversed.
            // An empty or inverted area places nothing.
            var start = Math.Min(areaStart, areaEnd);
            var end = Math.Max(areaStart, areaEnd);
            if (end <= start)
            {
                return;
            }

            var span = CalculateSpan(groups, defaultSpacing, isHorizontal);
            var available = end - start;

            var cursor = start;
            // Groups are centered only when they fit and the toolbar does not scroll; otherwise
            // they start at the area start and may run past the end. Example: area 100 to 400 with
            // a span of 200 starts at 150.
            if (available > span && !isScrollable)
            {
                cursor += (available - span) * 0.5;
            }

            if (rtlHorizontal)
            {
                // For right-to-left the run starts at the right end (350 in the example above).
                // The list is reversed here and reversed again inside ArrangeGroups, so the first
                // group lands at the right.
                var reverseCursor = cursor + span;
                ArrangeGroups(groups.AsEnumerable().Reverse().ToList(), defaultSpacing, ref reverseCursor, bounds, isHorizontal, advancingForward: false);
            }
            else
            {
                var forwardCursor = cursor;
                ArrangeGroups(groups, defaultSpacing, ref forwardCursor, bounds, isHorizontal, advancingForward: true);
            }
        }

        /// <summary>
        /// Stable partition: start items, then center items, then end items, each keeping its
        /// original order.
        /// </summary>
        private static IList<BaseToolbarItem> OrderItemsByAlignment(IEnumerable<BaseToolbarItem> sourceItems)
        {
            List<BaseToolbarItem> start = new();
            List<BaseToolbarItem> center = new();
            List<BaseToolbarItem> end = new();

            foreach (var item in sourceItems)
            {
                switch (GetItemAlignment(item))
                {
                    case ToolbarItemAlignment.Start:
                        start.Add(item);
                        break;

                    case ToolbarItemAlignment.End:
                        end.Add(item);
                        break;

                    default:
                        center.Add(item);
                        break;
                }
            }

            start.AddRange(center);
            start.AddRange(end);
            return start;
        }

        private static ToolbarItemAlignment GetItemAlignment(BaseToolbarItem item)
        {
            // Items that are neither toolbar items nor separators are treated as center items.
            return item switch
            {
                SfToolbarItem toolbarItem => toolbarItem.Alignment,
                SeparatorToolbarItem separatorItem => separatorItem.Alignment,
                _ => ToolbarItemAlignment.Center,
            };
        }

        private static int GetGroupInsertIndex(ToolbarGroupLayout group, BaseToolbarItem item)
        {
            // Keeps the group's children in OrderedItems order even when views arrive out of
            // order. The new view goes before the first later item whose view is already a child;
            // with none, or if the item is unknown to the group, it is appended.
            var ordered = group.OrderedItems;
            var itemOrder = group.GetOrderIndex(item);
            if (itemOrder == -1)
            {
                return group.ChildrenCount;
            }

            for (int i = itemOrder + 1; i < ordered.Count; i++)
            {
                if (GetItemView(ordered[i]) is View candidateView && group.ContainsChild(candidateView))
                {
                    return group.IndexOfChild(candidateView);
                }
            }

            return group.ChildrenCount;
        }

        private static View? GetItemView(BaseToolbarItem item)
        {
            // Returns the view to use for a toolbar item or a separator's default view, and null
            // for any other item type.
            return item switch
            {
                SfToolbarItem toolbarItem => ToolbarHelper.GetView(toolbarItem),
                SeparatorToolbarItem separatorItem => separatorItem.DefaultView,
                _ => null,
            };
        }

        private void ArrangeGroupedItems(Rect bounds)
        {
            if (this.toolbar == null)
            {
                return;
            }

            // Groups without visible children take no space and are skipped.
            var activeGroups = this.groupLayouts.Where(g => g.HasVisibleChildren).ToList();
            if (activeGroups.Count == 0)
            {
                return;
            }

            foreach (var group in activeGroups)
            {
                // Each group's alignment is refreshed before the groups are split into leading,
                // center and trailing sets below.
                group.RefreshAlignment();
            }

            var spacing = Math.Max(0, this.toolbar.ItemSpacing);
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;
            // Half the default padding is kept free at each end of the main axis.
            var padding = this.defaultPadding * 0.5;

            var start = isHorizontal ? bounds.X + padding : bounds.Y + padding;
            var end = isHorizontal ? bounds.Right - padding : bounds.Bottom - padding;

            var leadingGroups = activeGroups.Where(g => g.GroupAlignment == ToolbarItemAlignment.Start).ToList();
            var centerGroups = activeGroups.Where(g => g.GroupAlignment == ToolbarItemAlignment.Center).ToList();
            var trailingGroups = activeGroups.Where(g => g.GroupAlignment == ToolbarItemAlignment.End).ToList();

            // Band lengths are worked out first so the center area can be bounded between them.
            var leadingSpan = CalculateSpan(leadingGroups, spacing, isHorizontal);
            var trailingSpan = CalculateSpan(trailingGroups, spacing, isHorizontal);
            var isScrollable = this.toolbar.ScrollView != null;

            // Only horizontal layouts are mirrored; a vertical toolbar keeps leading at the top.
            bool rtlHorizontal = this.IsRTL && isHorizontal;

            if (rtlHorizontal)
            {
                // Right-to-left: leading groups run leftward from the right edge and trailing
                // groups rightward from the left edge. The center area runs from the inner edge of
                // the leading band to the inner edge of the trailing band.
                var leadingCursor = end;
                ArrangeGroups(leadingGroups.AsEnumerable().Reverse().ToList(), spacing, ref leadingCursor, bounds, isHorizontal, false);

                var trailingCursor = start;
                ArrangeGroups(trailingGroups.AsEnumerable().Reverse().ToList(), spacing, ref trailingCursor, bounds, isHorizontal, true);

                var centerStart = end - leadingSpan;
                var centerEnd = start + trailingSpan;
                ArrangeCenterGroups(centerGroups, spacing, centerStart, centerEnd, bounds, isHorizontal, rtlHorizontal, isScrollable);
            }
            else
            {
                // Left-to-right: leading groups run forward from the start, and trailing groups
                // run backward from the end.
                var leadingCursor = start;
                ArrangeGroups(leadingGroups, spacing, ref leadingCursor, bounds, isHorizontal, true);

                var trailingCursor = end;
                ArrangeGroups(trailingGroups, spacing, ref trailingCursor, bounds, isHorizontal, false);

                var centerStart = start + leadingSpan;
                var centerEnd = end - trailingSpan;
                ArrangeCenterGroups(centerGroups, spacing, centerStart, centerEnd, bounds, isHorizontal, rtlHorizontal, isScrollable);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clip toolbar bounds.
        /// </summary>
        /// <param name="dirtyRect">Dirty rectangle.</param>
        private void ClipToolbar(RectF dirtyRect)
        {
            if (this.toolbar == null)
            {
                return;
            }

            // The clip covers the whole dirty area, with the toolbar's corner radius.
            var bounds = new Rect(0, 0, dirtyRect.Width, dirtyRect.Height);
            var roundRect = new Microsoft.Maui.Controls.Shapes.RoundRectangleGeometry(this.toolbar.CornerRadius, bounds);

            Microsoft.Maui.Controls.Shapes.RoundRectangleGeometry? roundRectangle = null;

            if (this.Clip != null && this.Clip is Microsoft.Maui.Controls.Shapes.RoundRectangleGeometry clipRect)
            {
                roundRectangle = clipRect;
            }

            // A new geometry is set only when the radius or rectangle changed, so repeated draws
            // do not replace the clip each time.
            if (roundRectangle == null || roundRectangle.CornerRadius != roundRect.CornerRadius || roundRectangle.Rect != roundRect.Rect)
            {
                this.Clip = roundRect;
            }
        }

        /// <summary>
        /// Get the toolbar items and add child in the toolbar layout.
        /// </summary>
        private void AddChildren()
        {
            if (this.toolbar == null)
            {
                return;
            }

            // Without any leading/trailing items, each toolbar item will have more space.
            // Hence we're not adding toolbar items into leading/center/trailing items for the default layout(no leading and trailing items).
            if (this.toolbar.ToolbarItems != null)
            {
                (this.toolbar.LeadingItems, this.toolbar.CenterItems, this.toolbar.TrailingItems) = ToolbarHelper.SplitItemsByPlacement(this.toolbar.ToolbarItems, this.toolbar.LeadingItems, this.toolbar.CenterItems, this.toolbar.TrailingItems);
            }

            // Views are added in leading, center, trailing order, so the order of Children follows
            // the bands.
            if (this.toolbar.LeadingItems != null)
            {
                ToolbarHelper.AddLayoutChildren(this.toolbar.LeadingItems, this.toolbar, null, this);
            }

            if (this.toolbar.CenterItems != null)
            {
                ToolbarHelper.AddLayoutChildren(this.toolbar.CenterItems, this.toolbar, null, this);
            }

            if (this.toolbar.TrailingItems != null)
            {
                ToolbarHelper.AddLayoutChildren(this.toolbar.TrailingItems, this.toolbar, null, this);
            }
        }

        /// <summary>
        /// Remove all the toolbar layout children.
        /// </summary>
        private void RemoveChildren()
        {
            // The toolbar's placement lists are emptied here; AddChildren rebuilds them from
            // ToolbarItems.
            if (this.toolbar != null)
            {
                this.toolbar.LeadingItems?.Clear();
                this.toolbar.CenterItems?.Clear();
                this.toolbar.TrailingItems?.Clear();
            }

            // In grouped mode each group is detached and disposed before Children is cleared.
            if (this.IsGroupingEnabled)
            {
                foreach (var group in this.groupLayouts)
                {
                    if (this.Children.Contains(group))
                    {
                        this.Children.Remove(group);
                    }

                    group.Dispose();
                }

                this.groupedSeparatorWidth = 0;
            }

            // Children and the group bookkeeping are emptied in both modes.
            this.Children.Clear();
            this.groupLayouts.Clear();
            this.itemGroupMapping.Clear();
        }

        private void ClearLayout(IEnumerable<BaseToolbarItem> items)
        {
            foreach (var item in items)
            {
                // Each item's view is removed from Children or from its group; separators without
                // a default view are skipped.
                if (item is SfToolbarItem toolbarItem)
                {
                    var view = ToolbarHelper.GetView(toolbarItem);
                    this.RemoveToolbarView(item, view);
                    if (this.IsGroupingEnabled)
                    {
                        // RemoveToolbarView already drops the mapping when it finds one; this also
                        // covers items that had no group entry.
                        this.itemGroupMapping.Remove(item);
                    }
                }
                else if (item is SeparatorToolbarItem separatorToolbarItem && separatorToolbarItem.DefaultView != null)
                {
                    this.RemoveToolbarView(item, separatorToolbarItem.DefaultView);
                }
            }
        }

        private void ArrangeToolbarItems(Rect bounds)
        {
            if (this.toolbar == null)
            {
                return;
            }

            // Negative spacing is clamped to zero for the band layout; ArrangeDefaultLayoutItems
            // reads the raw value to decide on equal spacing.
            var spacing = Math.Max(0, this.toolbar.ItemSpacing);
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;

            // Right-to-left horizontal placement starts at the right edge and moves left.
            double xPosition = ((this.IsRTL && isHorizontal) ? bounds.Width : bounds.X);
            double yPosition = bounds.Y;

            // Flat placement is used when there are no bands, or when the measured content does
            // not fit the available length along the main axis.
            if (!ToolbarHelper.HasLeadingOrTrailingItems(this.toolbar) ||
                (isHorizontal && this.contentSize.Width >= this.availableSize.Width) ||
                (!isHorizontal && this.contentSize.Height >= this.availableSize.Height))
            {
                this.ArrangeDefaultLayoutItems(bounds, xPosition, yPosition, spacing, isHorizontal);
                return;
            }

            double leadingItemsSize = 0;
            double trailingItemsSize = 0;

            if (this.toolbar.LeadingItems != null)
            {
                // Leading and trailing are placed first because the center placement needs both
                // lengths.
                leadingItemsSize = this.ArrangeLeadingItems(bounds, spacing, isHorizontal);
            }

            if (this.toolbar.TrailingItems != null)
            {
                trailingItemsSize = this.ArrangeTrailingItems(bounds, spacing, isHorizontal);
            }

            this.ArrangeCenterItems(bounds, xPosition, yPosition, spacing, isHorizontal, leadingItemsSize, trailingItemsSize);
        }

        /// <summary>
        /// Places items in collection order, and only views that are currently children and
        /// visible, so views taken out by AddRemoveChildren are skipped. Example left-to-right:
        /// start 8, widths 40 and 60, spacing 8 put the items at 8 and 56.
        /// </summary>
        private void ArrangeToolBarLayoutItems(ObservableCollection<BaseToolbarItem> items, Rect bounds, double xPosition, double yPosition, double spacing, bool isHorizontal, bool isEqualSpace, double itemSize)
        {
            foreach (var item in items)
            {
                if (item is SfToolbarItem toolbarItem)
                {
                    View? itemView = ToolbarHelper.GetView(toolbarItem);
                    var view = this.Children.FirstOrDefault(c => c == itemView);
                    if (view != null && itemView != null && itemView.IsVisible)
                    {
                        if (isHorizontal)
                        {
                            var childWidth = isEqualSpace ? itemSize : itemView.DesiredSize.Width;
                            if (this.IsRTL)
                            {
                                // Right-to-left moves the cursor left by the width, plus the
                                // spacing except for the collection's first entry, then places the
                                // item.
                                xPosition -= childWidth + (item == items[0] ? 0 : spacing);
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                            }
                            else
                            {
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                                xPosition += childWidth + spacing;
                            }
                        }
                        else
                        {
                            var childHeight = isEqualSpace ? itemSize : itemView.DesiredSize.Height;
                            // The vertical case is never mirrored; each item takes the full width.
                            view.Arrange(new Rect(xPosition, yPosition, bounds.Width, childHeight));
                            yPosition += childHeight + spacing;
                        }
                    }
                }
                else if (item is SeparatorToolbarItem separatorToolbarItem)
                {
                    var view = this.Children.FirstOrDefault(c => c == separatorToolbarItem.DefaultView);
                    if (view != null && separatorToolbarItem.DefaultView != null && separatorToolbarItem.DefaultView.IsVisible)
                    {
                        if (isHorizontal)
                        {
                            var childWidth = isEqualSpace ? itemSize : separatorToolbarItem.DefaultView.DesiredSize.Width;
                            if (this.IsRTL)
                            {
                                // Separators placed right-to-left always move back by the spacing
                                // as well as their width.
                                xPosition -= childWidth + spacing;
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                            }
                            else
                            {
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                                xPosition += childWidth + spacing;
                            }
                        }
                        else
                        {
                            var childHeight = isEqualSpace ? itemSize : separatorToolbarItem.DefaultView.DesiredSize.Height;
                            view.Arrange(new Rect(xPosition, yPosition, bounds.Width, childHeight));
                            yPosition += childHeight + spacing;
                        }
                    }
                }
            }
        }

        private void ArrangeDefaultLayoutItems(Rect bounds, double xPosition, double yPosition, double spacing, bool isHorizontal)
        {
            // Negative ItemSpacing switches to equal spacing: every visible entry gets the same
            // length.
            bool isEqualSpace = this.toolbar?.ItemSpacing < 0;
            double itemSize = 0;
            var padding = this.defaultPadding;
            // The start is inset by half the padding, subtracted from the right edge for
            // right-to-left and added to the left edge otherwise.
            xPosition = (this.IsRTL && isHorizontal) ? (bounds.Width >= 0 && isHorizontal) ? xPosition - (padding / 2) : xPosition : (bounds.X >= 0 && isHorizontal) ? xPosition + (padding / 2) : xPosition;
            yPosition = (bounds.Y >= 0 && !isHorizontal) ? yPosition + (padding / 2) : yPosition;
            if (isEqualSpace)
            {
                var itemCount = this.toolbar?.ToolbarItems?.OfType<SfToolbarItem>().Count(x => (x.View != null && x.View.IsVisible) || (x.DefaultView != null && x.DefaultView.IsVisible)) ?? 0;
                var separatorCount = this.toolbar?.ToolbarItems?.OfType<SeparatorToolbarItem>()
                    .Count(y => y.DefaultView != null && y.DefaultView.IsVisible) ?? 0;
                if (isHorizontal)
                {
                    // 10 units are set aside per visible separator and the rest is split over the
                    // visible items. Example: width 400, one separator, three items give (400 −
                    // 10) / 3 = 130. Separators also receive itemSize when placed.
                    itemSize = (bounds.Width - (separatorCount * 10)) / itemCount;
                }
                else
                {
                    itemSize = (bounds.Height - (separatorCount * 10)) / itemCount;
                }
            }

            if (this.toolbar?.ToolbarItems != null)
            {
                // The cast requires ToolbarItems to be an ObservableCollection at runtime; any
                // other list type throws here.
                this.ArrangeToolBarLayoutItems((ObservableCollection<BaseToolbarItem>)this.toolbar.ToolbarItems, bounds, xPosition, yPosition, spacing, isHorizontal, isEqualSpace, itemSize);
            }
        }

        /// <summary>
        /// Returns how far the leading band reaches from the leading edge, which the center
        /// placement uses as a boundary.
        /// </summary>
        private double ArrangeLeadingItems(Rect bounds, double spacing, bool isHorizontal)
        {
            if (this.toolbar?.LeadingItems == null || !this.toolbar.LeadingItems.Any())
            {
                return 0;
            }

            var padding = this.defaultPadding;
            double positiveSize = 0;
            double xPosition;
            double yPosition = bounds.Y;
            if (isHorizontal)
            {
                if (this.IsRTL)
                {
                    // Right-to-left starts half the padding in from the right edge. The returned
                    // length starts at zero, so it counts only the items and their spacing.
                    xPosition = bounds.Width - (padding / 2);
                    positiveSize = 0;
                }
                else
                {
                    xPosition = bounds.X + (padding / 2);
                    // Left-to-right starts half the padding in from the left, and the returned
                    // value ends up as the absolute end coordinate. Example: padding 16, items 40
                    // and 60, spacing 8 are placed at 8 and 56, and 116 is returned.
                    positiveSize = (padding / 2);
                }
            }
            else
            {
                xPosition = bounds.X;
                // Vertical placement starts half the padding from zero, not from bounds.Y, and
                // advances with the returned length itself.
                positiveSize = (padding / 2);
            }

            foreach (var item in this.toolbar.LeadingItems)
            {
                var itemView = item is SfToolbarItem toolbarItem ? ToolbarHelper.GetView(toolbarItem) : (item as SeparatorToolbarItem)?.DefaultView;
                if (itemView != null && itemView.IsVisible)
                {
                    var view = this.Children.FirstOrDefault(c => c == itemView);
                    if (view != null)
                    {
                        if (isHorizontal)
                        {
                            var childWidth = itemView.DesiredSize.Width;
                            if (this.IsRTL)
                            {
                                xPosition -= childWidth;
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                                // No spacing follows the band's last entry, so the length ends at
                                // the edge of the last item.
                                if (item != this.toolbar.LeadingItems.Last())
                                {
                                    xPosition -= spacing;
                                }

                                positiveSize += childWidth + (item != this.toolbar.LeadingItems.Last() ? spacing : 0);
                            }
                            else
                            {
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                                xPosition += childWidth;
                                if (item != this.toolbar.LeadingItems.Last())
                                {
                                    xPosition += spacing;
                                }

                                positiveSize = xPosition;
                            }
                        }
                        else
                        {
                            var childHeight = itemView.DesiredSize.Height;
                            view.Arrange(new Rect(xPosition, positiveSize, bounds.Width, childHeight));
                            positiveSize += childHeight;
                            if (item != this.toolbar.LeadingItems.Last())
                            {
                                positiveSize += spacing;
                            }
                        }
                    }
                }
            }

            return positiveSize;
        }

        /// <summary>
        /// Places the trailing band from the far edge inward, last item first, so the final item
        /// sits flush against the edge. It returns the band length without the padding.
        /// </summary>
        private double ArrangeTrailingItems(Rect bounds, double spacing, bool isHorizontal)
        {
            if (this.toolbar?.TrailingItems == null || !this.toolbar.TrailingItems.Any())
            {
                return 0;
            }

            double negativeSize = 0;
            var padding = this.defaultPadding;
            double xPosition, yPosition;
            if (isHorizontal)
            {
                if (this.IsRTL)
                {
                    // Right-to-left puts the trailing band at the left, half the padding in, and
                    // it grows rightward.
                    xPosition = bounds.X + (padding / 2);
                }
                else
                {
                    xPosition = bounds.Width - (padding / 2);
                }

                yPosition = bounds.Y;
            }
            else
            {
                xPosition = bounds.X;
                // Vertical placement starts half the padding above the bottom and moves up.
                yPosition = bounds.Height - (padding / 2);
            }

            for (int i = this.toolbar.TrailingItems.Count - 1; i >= 0; i--)
            {
                var item = this.toolbar.TrailingItems[i];
                var itemView = item is SfToolbarItem toolbarItem ? ToolbarHelper.GetView(toolbarItem) : (item as SeparatorToolbarItem)?.DefaultView;
                if (itemView != null && itemView.IsVisible)
                {
                    var view = this.Children.FirstOrDefault(c => c == itemView);
                    if (view != null)
                    {
                        if (isHorizontal)
                        {
                            var childWidth = itemView.DesiredSize.Width;
                            if (this.IsRTL)
                            {
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                                xPosition += childWidth;
                                // Spacing is added only while an earlier entry (index above zero)
                                // remains, so the run ends flush with the first trailing item.
                                if (i > 0)
                                {
                                    xPosition += spacing;
                                }

                                negativeSize += childWidth + (i > 0 ? spacing : 0);
                            }
                            else
                            {
                                // Left-to-right moves the cursor back by the width before placing.
                                // Example: width 400, padding 16, trailing [A 30, B 50], spacing
                                // 8: B at 342, A at 304, length 88.
                                xPosition -= childWidth;
                                view.Arrange(new Rect(xPosition, yPosition, childWidth, bounds.Height));
                                if (i > 0)
                                {
                                    xPosition -= spacing;
                                }

                                negativeSize += childWidth + (i > 0 ? spacing : 0);
                            }
                        }
                        else
                        {
                            var childHeight = itemView.DesiredSize.Height;
                            yPosition -= childHeight;
                            view.Arrange(new Rect(xPosition, yPosition, bounds.Width, childHeight));
                            if (i > 0)
                            {
                                yPosition -= spacing;
                            }

                            negativeSize += childHeight + (i > 0 ? spacing : 0);
                        }
                    }
                }
            }

            return negativeSize;
        }

        private void ArrangeCenterItems(Rect bounds, double xPosition, double yPosition, double spacing, bool isHorizontal, double leadingItemsSize, double trailingItemsSize)
        {
            if (this.toolbar?.CenterItems == null || !this.toolbar.CenterItems.Any())
            {
                return;
            }

            double centerItemsSize = 0;

            // First the combined length of visible center items is added up, with spacing between
            // them and none after the last.
            foreach (var item in this.toolbar.CenterItems)
            {
                var itemView = item is SfToolbarItem toolbarItem ? ToolbarHelper.GetView(toolbarItem) : (item as SeparatorToolbarItem)?.DefaultView;
                if (itemView != null && itemView.IsVisible)
                {
                    if (isHorizontal)
                    {
                        centerItemsSize += itemView.DesiredSize.Width;
                        if (item != this.toolbar.CenterItems.Last())
                        {
                            centerItemsSize += spacing;
                        }
                    }
                    else
                    {
                        centerItemsSize += itemView.DesiredSize.Height;
                        if (item != this.toolbar.CenterItems.Last())
                        {
                            centerItemsSize += spacing;
                        }
                    }
                }
            }

            if (isHorizontal)
            {
                double availableSpace = bounds.Width - leadingItemsSize - trailingItemsSize;
                double newXPosition;
                if (this.IsRTL)
                {
                    // The group is centered in the space left between the bands; right-to-left
                    // measures the offset from the trailing band on the left.
                    newXPosition = trailingItemsSize + ((availableSpace - centerItemsSize) / 2);
                }
                else
                {
                    newXPosition = leadingItemsSize + ((availableSpace - centerItemsSize) / 2);
                }

                // The position is clamped so the group starts no earlier than the inner edge of
                // the near band and ends no later than the other band. Min is applied last, so
                // when the group is too long the far-band limit wins. Example: width 400, leading
                // 116, trailing 88, center 100 gives 164.
                if (this.IsRTL)
                {
                    newXPosition = Math.Max(newXPosition, trailingItemsSize);
                    newXPosition = Math.Min(newXPosition, bounds.Width - leadingItemsSize - centerItemsSize);
                }
                else
                {
                    newXPosition = Math.Max(newXPosition, leadingItemsSize);
                    newXPosition = Math.Min(newXPosition, bounds.Width - trailingItemsSize - centerItemsSize);
                }

                xPosition = newXPosition;
            }
            else
            {
                double availableSpace = bounds.Height - leadingItemsSize - trailingItemsSize;
                // The vertical case uses the same centering and clamping along the height, with
                // leading at the top.
                yPosition = Math.Min(Math.Max(leadingItemsSize + (availableSpace - centerItemsSize) / 2, leadingItemsSize), bounds.Height - trailingItemsSize - centerItemsSize);
            }

            if (isHorizontal && this.IsRTL)
            {
                // Right-to-left starts from the right end of the centered group and walks
                // leftward, so the first center item is rightmost.
                double currentX = xPosition + centerItemsSize;
                foreach (var item in this.toolbar.CenterItems)
                {
                    var itemView = item is SfToolbarItem toolbarItem ? ToolbarHelper.GetView(toolbarItem) : (item as SeparatorToolbarItem)?.DefaultView;
                    if (itemView != null && itemView.IsVisible)
                    {
                        var view = this.Children.FirstOrDefault(c => c == itemView);
                        if (view != null)
                        {
                            var childWidth = itemView.DesiredSize.Width;
                            currentX -= childWidth;
                            view.Arrange(new Rect(currentX, bounds.Y, childWidth, bounds.Height));
                            if (item != this.toolbar.CenterItems.Last())
                            {
                                currentX -= spacing;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var item in this.toolbar.CenterItems)
                {
                    var itemView = item is SfToolbarItem toolbarItem ? ToolbarHelper.GetView(toolbarItem) : (item as SeparatorToolbarItem)?.DefaultView;
                    if (itemView != null && itemView.IsVisible)
                    {
                        var view = this.Children.FirstOrDefault(c => c == itemView);
                        if (view != null)
                        {
                            if (isHorizontal)
                            {
                                var childWidth = itemView.DesiredSize.Width;
                                view.Arrange(new Rect(xPosition, bounds.Y, childWidth, bounds.Height));
                                xPosition += childWidth;
                                if (item != this.toolbar.CenterItems.Last())
                                {
                                    xPosition += spacing;
                                }
                            }
                            else
                            {
                                var childHeight = itemView.DesiredSize.Height;
                                view.Arrange(new Rect(bounds.X, yPosition, bounds.Width, childHeight));
                                yPosition += childHeight;
                                if (item != this.toolbar.CenterItems.Last())
                                {
                                    yPosition += spacing;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles action when the <see cref="SfToolbarItem"/> is clicked.
        /// </summary>
        /// <param name="toolbarItem">Selected toolbar item.</param>
        private void OnToolbarItemClicked(SfToolbarItem toolbarItem)
        {
            View? itemView = ToolbarHelper.GetView(toolbarItem);
            // Only enabled item views produce a tap; the tapped event receives the previous
            // selection before the selection is updated.
            if (toolbarItem != null && itemView != null && itemView.IsEnabled && this.toolbar != null)
            {
                this.toolbar.InvokeTappedEvent(toolbarItem, this.toolbar.PreviousSelectedItem);

                // We need to update the toolbar item with isSelected properties.
                ToolbarHelper.UpdateToolbarSelection(this.toolbar, toolbarItem);

                // If the item now held as the previous selection sits in the more-items list, its
                // entry there is refreshed.
                if (this.toolbar.ToolbarView?.MoreItems != null && this.toolbar.PreviousSelectedItem != null && this.toolbar.ToolbarView.MoreItems.Contains(this.toolbar.PreviousSelectedItem))
                {
                    this.toolbar.ToolbarView?.UpdateMoreItemView(null, this.toolbar.PreviousSelectedItem);
                }

                // In newer OS,Since SfToolbar is invoking twice, the tooltip popup is getting added to the window twice.
                // Hence we need to dispose the tooltip popup.
                this.toolbarTooltip!.UpdatePopup(null, false, 0);

                // Show the overlay toolbar if it is set
                if (toolbarItem.OverlayToolbar != null)
                {
                    // Only one overlay toolbar is shown at a time: every item's overlay and its
                    // back icon are hidden before this item's overlay is shown.
                    if (this.toolbar.ToolbarItems != null)
                    {
                        foreach (var item in this.toolbar.ToolbarItems.OfType<SfToolbarItem>())
                        {
                            if (item.OverlayToolbar != null)
                            {
                                item.OverlayToolbar.IsVisible = false;
                                if (item.OverlayToolbar.BackIcon != null)
                                {
                                    item.OverlayToolbar.BackIcon.IsVisible = false;
                                }
                            }
                        }
                    }

                    toolbarItem.OverlayToolbar.IsVisible = true;
                    if (toolbarItem.OverlayToolbar.BackIcon != null)
                    {
                        toolbarItem.OverlayToolbar.BackIcon.IsVisible = true;
                    }

                    // Handing over the back icon and hiding the main content happen only when the
                    // toolbar is an SfToolbar.
                    if (this.toolbar is SfToolbar sfToolbar && toolbarItem.OverlayToolbar.BackIcon != null)
                    {
                        sfToolbar.BackIcon = toolbarItem.OverlayToolbar.BackIcon;
                    }

                    if (this.toolbar is SfToolbar mainToolbar)
                    {
                        mainToolbar.SetMainContentVisible(false);
                    }
                }
            }
        }

        /// <summary>
        /// Lazy enumeration of item views: the direct children when ungrouped, or each group's
        /// children when grouped. The group containers themselves are never yielded.
        /// </summary>
        private IEnumerable<View> GetToolbarItemViews()
        {
            if (!this.IsGroupingEnabled)
            {
                foreach (var view in this.Children)
                {
                    if (view is View childView)
                    {
                        yield return childView;
                    }
                }
            }
            else
            {
                foreach (var group in this.groupLayouts)
                {
                    foreach (var view in group.GetGroupChildren())
                    {
                        yield return view;
                    }
                }
            }
        }

        private bool ContainsToolbarView(View view)
        {
            if (!this.IsGroupingEnabled)
            {
                return this.Children.Contains(view);
            }

            // In grouped mode a view counts as present if any group holds it.
            return this.groupLayouts.Any(group => group.ContainsChild(view));
        }

        private void RemoveToolbarView(BaseToolbarItem item, View? view)
        {
            if (view == null)
            {
                return;
            }

            // Ungrouped removal takes the view out of Children if it is there.
            if (!this.IsGroupingEnabled)
            {
                if (this.Children.Contains(view))
                {
                    this.Remove(view);
                }

                return;
            }

            // Grouped removal needs a mapping entry; an item without one leaves its view where it
            // is.
            if (this.itemGroupMapping.TryGetValue(item, out var group))
            {
                group.RemoveChild(view);
                this.itemGroupMapping.Remove(item);

                // Clean up the group if it's empty or contains no visible children
                if (group.ChildrenCount == 0 || !group.HasVisibleChildren)
                {
                    if (this.Children.Contains(group))
                    {
                        this.Children.Remove(group);
                    }

                    this.groupLayouts.Remove(group);
                    group.Dispose();
                }
            }
        }

        private void AddToolbarView(BaseToolbarItem item, View? view)
        {
            if (view == null)
            {
                return;
            }

            if (!this.IsGroupingEnabled)
            {
                // The view is detached from any other layout first so it never has two parents.
                if (!this.Children.Contains(view))
                {
                    if (view.Parent is Microsoft.Maui.ILayout parentLayout)
                    {
                        parentLayout.Remove(view);
                    }

                    this.Add(view);
                }

                return;
            }

            if (!this.itemGroupMapping.TryGetValue(item, out var group))
            {
                // Without a cached entry, the first group whose ordered items include the item is
                // used; if no group knows the item, its view is not added.
                group = this.groupLayouts.FirstOrDefault(layout => layout.OrderedItems.Contains(item));
                if (group == null)
                {
                    return;
                }

                this.itemGroupMapping[item] = group;
            }

            // Returning here keeps a view from being inserted twice into the same group.
            if (group.ContainsChild(view))
            {
                return;
            }

            if (view.Parent is Microsoft.Maui.ILayout parentLayoutContainer)
            {
                parentLayoutContainer.Remove(view);
            }
            else if (view.Parent is ToolbarGroupLayout parentGroup)
            {
                parentGroup.RemoveChild(view);
            }

            // The index follows the group's item order, so the position in the group matches
            // OrderedItems regardless of the order in which views were added.
            var insertIndex = GetGroupInsertIndex(group, item);
            group.InsertChildAt(insertIndex, view);
        }

        #endregion
    }
}
