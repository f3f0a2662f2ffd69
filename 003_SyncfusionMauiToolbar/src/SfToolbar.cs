/*
 * Builds and lays out a toolbar whose structure depends on the overflow mode: the item layout sits
 * in a scroll view with optional navigation buttons, beside a more or extended button, or hands
 * its items to a multi-row layout. InitializeToolbarLayout creates those views and must run before
 * RebuildLayout does anything; changes to orientation, overflow mode or the item collection tear
 * them down and call it again. Measuring decides which items overflow and which buttons show,
 * arranging places the views and lays the buttons over the ends of the main axis, and an overlay
 * toolbar can hide the main content behind its back icon.
 */
using System.Collections.Specialized;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Graphics.Internals;
using Syncfusion.Maui.Popup;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// A toolbar: a row (or column) of items placed leading, centre and trailing, with selection, tooltips and
    /// overlay toolbars. <see cref="OverflowMode"/> says what happens to items that do not fit.
    /// </summary>
    public class SfToolbar : ToolBarBase, IToolbar
    {
        /// <summary>
        /// Changing it rebuilds the whole layout, since the scroll direction, arrow icons and strip
        /// geometry depend on it.
        /// </summary>
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(ToolbarOrientation), typeof(SfToolbar), ToolbarOrientation.Horizontal, propertyChanged: OnLayoutPropertyChanged);

        /// <summary>
        /// Changing it rebuilds the layout because each mode uses a different set of child views.
        /// </summary>
        public static readonly BindableProperty OverflowModeProperty =
            BindableProperty.Create(nameof(OverflowMode), typeof(ToolbarItemOverflowMode), typeof(SfToolbar), ToolbarItemOverflowMode.Scroll, propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfToolbar), 0d);

        public static readonly BindableProperty EnableLiquidGlassEffectProperty =
            BindableProperty.Create(nameof(EnableLiquidGlassEffect), typeof(bool), typeof(SfToolbar), false);

        /// <summary>
        /// Length of the navigation, more and extended buttons along the main axis.
        /// </summary>
        private const double ButtonSize = 48;

        /// <summary>
        /// Cross-axis length of the main row in Extended mode.
        /// </summary>
        private const double RowSize = 56;

        private ToolbarIconButton? backwardButton;

        private ToolbarIconButton? forwardButton;

        /// <summary>
        /// The more button in MoreButton mode or the extended-row toggle in Extended mode; null in
        /// the other modes.
        /// </summary>
        private ToolbarIconButton? overflowButton;

        /// <summary>
        /// Created on the first open and reused; its content is replaced on each open.
        /// </summary>
        private SfPopup? morePopup;

        /// <summary>
        /// Set by the extended button; the extra row shows only while this is set and overflow
        /// items exist.
        /// </summary>
        private bool isExtendedRowOpen;

        /// <summary>
        /// False while an overlay toolbar covers the main content; measure and arrange read it to
        /// keep the buttons and extended row hidden.
        /// </summary>
        private bool isMainContentVisible = true;

        private IList<BaseToolbarItem>? subscribedItems;

        /// <summary>
        /// Only hooks change notifications; no child views exist until InitializeToolbarLayout
        /// runs, and until then RebuildLayout and MeasureContent return early.
        /// </summary>
        public SfToolbar()
        {
            this.ToolbarPropertyChanged += this.OnToolbarPropertyChanged;
            this.SubscribeItems();
        }

        public ToolbarOrientation Orientation
        {
            get => (ToolbarOrientation)this.GetValue(OrientationProperty);
            set => this.SetValue(OrientationProperty, value);
        }

        public ToolbarItemOverflowMode OverflowMode
        {
            get => (ToolbarItemOverflowMode)this.GetValue(OverflowModeProperty);
            set => this.SetValue(OverflowModeProperty, value);
        }

        public double CornerRadius
        {
            get => (double)this.GetValue(CornerRadiusProperty);
            set => this.SetValue(CornerRadiusProperty, value);
        }

        public bool EnableLiquidGlassEffect
        {
            get => (bool)this.GetValue(EnableLiquidGlassEffectProperty);
            set => this.SetValue(EnableLiquidGlassEffectProperty, value);
        }

        /// <summary>
        /// The rows of MultiRow mode, or the extra row of Extended mode.
        /// </summary>
        internal MultiRowLayout? MultiRowLayout { get; private set; }

        internal List<BaseToolbarItem>? MoreItems { get; private set; }

        List<BaseToolbarItem>? IToolbar.MoreItems => this.MoreItems;

        /// <summary>
        /// Outside Extended mode, and before the button exists, this yields null rather than false.
        /// </summary>
        bool? IToolbar.IsExtendedIconVisible => this.OverflowMode == ToolbarItemOverflowMode.Extended ? this.overflowButton?.IsVisible : null;

        private bool IsHorizontal => this.Orientation == ToolbarOrientation.Horizontal;

        /// <summary>
        /// Builds the layout for the overflow mode: the item layout, in a scroll view for Scroll and NavigationButtons,
        /// with the navigation buttons, the more or extended button, or the rows of MultiRow.
        /// </summary>
        void IToolbar.InitializeToolbarLayout()
        {
            this.ToolbarLayout = new SfToolbarLayout(this);
            var mode = this.OverflowMode;
            if (mode == ToolbarItemOverflowMode.Scroll || mode == ToolbarItemOverflowMode.NavigationButtons)
            {
                // The scroll view, not the item layout, becomes the child, so
                // SetMainContentVisible toggles it instead of the layout.
                this.ScrollView = new SfInteractiveScrollView { Orientation = this.IsHorizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical, Content = this.ToolbarLayout };
                this.ScrollView.ScrollChanged += this.OnScrollViewScrollChanged;
                this.Add(this.ScrollView);
                if (mode == ToolbarItemOverflowMode.NavigationButtons)
                {
                    // Each arrow scrolls one viewport length; in a vertical toolbar they point up
                    // and down instead.
                    this.backwardButton = this.CreateButton(this.IsHorizontal ? SfIcon.ShortLeftArrow : SfIcon.ShortUpArrow, "BackwardButton", () => this.ScrollBy(-1));
                    this.forwardButton = this.CreateButton(this.IsHorizontal ? SfIcon.ShortRightArrow : SfIcon.ShortDownArrow, "ForwardButton", () => this.ScrollBy(1));
                }
            }
            else if (mode == ToolbarItemOverflowMode.MultiRow)
            {
                // The items go into the rows instead of the single-row layout.
                this.ToolbarLayout.UpdateLayout(true);
                // In this mode the rows are the only content child; the item layout itself is
                // never added.
                this.MultiRowLayout = new MultiRowLayout(this);
                ToolbarHelper.AddLayoutChildren(this.Items, this, this.MultiRowLayout);
                this.Add(this.MultiRowLayout);
            }
            else
            {
                // The item layout is a direct child here and the button is laid over its far end.
                this.Add(this.ToolbarLayout);
                if (mode == ToolbarItemOverflowMode.MoreButton)
                {
                    this.overflowButton = this.CreateButton(SfIcon.More, "MoreItems", this.OpenMoreItems);
                }
                else if (mode == ToolbarItemOverflowMode.Extended)
                {
                    // Starts hidden; MeasureOverflowItems fills it with the overflow items and
                    // shows it once the button has opened it.
                    this.MultiRowLayout = new MultiRowLayout(this) { IsVisible = false };
                    this.Add(this.MultiRowLayout);
                    this.overflowButton = this.CreateButton(SfIcon.ShortDownArrow, "ExtendedItems", this.ToggleExtendedRow);
                }
            }

            // Selections made before the layout existed are applied now.
            if (this.SelectionMode == ToolbarSelectionMode.Multiple && this.SelectedItems != null && this.SelectedItems.Count > 0)
            {
                // Multiple selection is replayed through UpdateAndNotifySelectionChanges.
                this.UpdateAndNotifySelectionChanges();
            }
            else if (this.SelectedItem != null && this.PreviousSelectedItem != this.SelectedItem && ToolbarHelper.GetView(this.SelectedItem) != null)
            {
                // Single selection is applied only when it differs from the recorded previous item
                // and already has a view; recording it afterwards stops a later rebuild from
                // applying it again.
                ToolbarHelper.UpdateItemSelection(this.SelectedItem, this.PreviousSelectedItem, this);
                this.PreviousSelectedItem = this.SelectedItem;
            }
        }

        void IToolbar.ShowOverlayToolbar(ToolbarTappedEventArgs tappedEventArgs)
        {
            // Taps on items without an SfOverlayToolbar are ignored here.
            if (tappedEventArgs.NewToolbarItem?.OverlayToolbar is SfOverlayToolbar overlayToolbar)
            {
                this.ShowOverlayToolbarView(overlayToolbar);
            }
        }

        void IToolbar.UpdateMoreItemView(MoreItemView? moreItemView, SfToolbarItem toolbarItem)
        {
            // Without an explicit view, the entry OpenMoreItems stored on the item is used; if
            // neither exists nothing is updated.
            if ((moreItemView ?? toolbarItem?.MoreItemView) is MoreItemView view)
            {
                // Counts as selected in either selection mode: the single selected item or any
                // member of the internal multiple selection.
                view.UpdateSelection(this.SelectedItem == toolbarItem || this.InternalSelectedItems.Contains(toolbarItem!));
            }
        }

        void IToolbar.MoreButtonOnEnterClick() => this.OpenMoreItems();

        void IToolbar.BackwardButtonOnEnterClick() => this.ScrollBy(-1);

        void IToolbar.ForwardButtonOnEnterClick() => this.ScrollBy(1);

        void IToolbar.ExtendedButtonOnEnterClick() => this.ToggleExtendedRow();

        /// <summary>
        /// Shows the overlay toolbar in place of the main content, with its back icon.
        /// </summary>
        internal void ShowOverlayToolbarView(SfOverlayToolbar overlayToolbar)
        {
            if (!this.Children.Contains(overlayToolbar))
            {
                this.Add(overlayToolbar);
            }

            overlayToolbar.IsVisible = true;
            if (overlayToolbar.BackIcon != null)
            {
                this.BackIcon = overlayToolbar.BackIcon;
                this.BackIcon.IsVisible = true;
            }

            // The main content and its buttons stay hidden until SetMainContentVisible is called
            // with true.
            this.SetMainContentVisible(false);
        }

        internal void SetMainContentVisible(bool isVisible)
        {
            this.isMainContentVisible = isVisible;
            // The scroll view wraps the item layout when it exists, so the layout is toggled only
            // without one; the rows count as main content only in MultiRow mode, where they hold
            // all items.
            foreach (var view in new View?[] { this.ScrollView, this.ScrollView == null ? this.ToolbarLayout : null, this.OverflowMode == ToolbarItemOverflowMode.MultiRow ? this.MultiRowLayout : null })
            {
                if (view != null)
                {
                    view.IsVisible = isVisible;
                }
            }

            if (!isVisible)
            {
                // Buttons and the Extended row are only hidden here; on showing, measure and
                // arrange recompute their visibility from isMainContentVisible.
                foreach (var button in new View?[] { this.backwardButton, this.forwardButton, this.overflowButton, this.OverflowMode == ToolbarItemOverflowMode.Extended ? this.MultiRowLayout : null })
                {
                    if (button != null)
                    {
                        button.IsVisible = false;
                    }
                }
            }

            this.InvalidateMeasure();
        }

        internal void UpdateOnSizeChanged()
        {
            this.ToolbarLayout?.InvalidateLayoutMeasure();
            this.InvalidateMeasure();
        }

        /// <summary>
        /// The backward button shows once the items are scrolled from the start, the forward button while more lies
        /// beyond the end.
        /// </summary>
        internal void UpdateNavigationButtonsOnScroll(double scrollX, double scrollY, bool isInitialUpdate)
        {
            // Only NavigationButtons mode has both buttons; other modes return here.
            if (this.ScrollView == null || this.backwardButton == null || this.forwardButton == null)
            {
                return;
            }

            var offset = this.IsHorizontal ? scrollX : scrollY;
            // Scroll range along the main axis. Example: content 500 wide in a 200 wide view gives
            // 300; at offset 0 only forward shows, at 300 only backward, in between both.
            var extent = this.IsHorizontal ? this.ScrollView.ContentSize.Width - this.ScrollView.Width : this.ScrollView.ContentSize.Height - this.ScrollView.Height;
            this.backwardButton.IsVisible = this.isMainContentVisible && offset > 0;
            // The half-unit tolerance hides the forward button when the offset stops just short of
            // the end, e.g. 299.7 against an extent of 300.
            this.forwardButton.IsVisible = this.isMainContentVisible && offset < extent - 0.5;
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(this.FlowDirection) && this.ToolbarLayout != null)
            {
                this.ToolbarLayout.UpdateRTL();
                if (this.MultiRowLayout != null)
                {
                    // MultiRowLayout copies IsRTL only when constructed, so it is refreshed here
                    // by hand.
                    this.MultiRowLayout.IsRTL = ((IToolbarView)this).IsRTL;
                }

                this.UpdateOnSizeChanged();
            }
        }

        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            if (this.ToolbarLayout == null)
            {
                return Size.Zero;
            }

            bool isHorizontal = this.IsHorizontal;
            this.ToolbarLayout.UpdateAvailableSize(new Size(widthConstraint, heightConstraint));
            // While the back icon shows, an overlay replaces the main content: the icon gets its
            // fixed width, other visible children the size left by UpdateBackIconSize, and the
            // toolbar claims the whole constraint.
            if (this.BackIcon != null && this.BackIcon.IsVisible)
            {
                double width = widthConstraint, height = heightConstraint;
                this.UpdateBackIconSize(isHorizontal, ref width, ref height);
                foreach (var child in this.Children.Where(c => c.IsVisible))
                {
                    ((IView)child).Measure(child == this.BackIcon ? ToolBarBase.BackButtonSize : width, height);
                }

                return new Size(widthConstraint, heightConstraint);
            }

            Size size;
            switch (this.OverflowMode)
            {
                case ToolbarItemOverflowMode.MoreButton:
                case ToolbarItemOverflowMode.Extended:
                    size = this.MeasureOverflowItems(widthConstraint, heightConstraint);
                    break;
                case ToolbarItemOverflowMode.MultiRow:
                    size = ((IView)this.MultiRowLayout!).Measure(widthConstraint, heightConstraint);
                    break;
                default:
                    // Scroll and NavigationButtons; the item layout is the fallback when no scroll
                    // view exists. The arrows get a fixed 48 by 48 whether or not they are
                    // visible.
                    size = ((IView)(this.ScrollView ?? (View)this.ToolbarLayout)).Measure(widthConstraint, heightConstraint);
                    foreach (var button in new View?[] { this.backwardButton, this.forwardButton })
                    {
                        ((IView?)button)?.Measure(ButtonSize, ButtonSize);
                    }

                    break;
            }

            // Along the main axis the toolbar fills a finite constraint; across it the content
            // decides. Example: horizontal, width 400, height unbounded, content 300 by 56 gives
            // 400 by 56.
            return new Size(double.IsFinite(widthConstraint) && isHorizontal ? widthConstraint : size.Width, double.IsFinite(heightConstraint) && !isHorizontal ? heightConstraint : size.Height);
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            bool isHorizontal = this.IsHorizontal;
            if (this.BackIcon != null && this.BackIcon.IsVisible)
            {
                this.ArrangeBackIconAndContent(bounds, isHorizontal);
                return bounds.Size;
            }

            // Mirroring applies only to horizontal toolbars; a vertical toolbar keeps its
            // top-to-bottom order.
            bool isRTL = ((IToolbarView)this).IsRTL && isHorizontal;
            double mainLength = isHorizontal ? bounds.Width : bounds.Height;
            // Maps a main-axis span and a cross-axis span to a rectangle, mirrored in
            // right-to-left. Example: width 400, start 0, length 48 gives x 352, so the backward
            // button moves to the right edge.
            Rect Strip(double start, double length, double crossStart, double crossLength) => isHorizontal
                ? new Rect(bounds.X + (isRTL ? mainLength - start - length : start), bounds.Y + crossStart, length, crossLength)
                : new Rect(bounds.X + crossStart, bounds.Y + start, crossLength, length);

            switch (this.OverflowMode)
            {
                case ToolbarItemOverflowMode.MoreButton:
                case ToolbarItemOverflowMode.Extended:
                    // Extended keeps the main row at 56 so the extra row can sit below it;
                    // MoreButton uses the whole cross length.
                    double rowSize = this.OverflowMode == ToolbarItemOverflowMode.Extended ? RowSize : (isHorizontal ? bounds.Height : bounds.Width);
                    ((IView)this.ToolbarLayout!).Arrange(Strip(0, mainLength, 0, rowSize));
                    // The item layout spans the full length and the button is drawn over its end;
                    // AddRemoveChildren reserved that length when choosing the overflow items.
                    if (this.overflowButton?.IsVisible == true)
                    {
                        ((IView)this.overflowButton).Arrange(Strip(mainLength - ButtonSize, ButtonSize, 0, rowSize));
                    }

                    if (this.MultiRowLayout?.IsVisible == true)
                    {
                        // Uses the size from MeasureOverflowItems; the rows start after the main
                        // row, below it when horizontal and to its right when vertical.
                        var rows = this.MultiRowLayout.DesiredSize;
                        ((IView)this.MultiRowLayout).Arrange(isHorizontal ? new Rect(bounds.X, bounds.Y + rowSize, bounds.Width, rows.Height) : new Rect(bounds.X + rowSize, bounds.Y, rows.Width, bounds.Height));
                    }

                    break;
                case ToolbarItemOverflowMode.MultiRow:
                    ((IView)this.MultiRowLayout!).Arrange(bounds);
                    break;
                default:
                    ((IView?)(this.ScrollView ?? (View?)this.ToolbarLayout))?.Arrange(bounds);
                    if (this.ScrollView != null)
                    {
                        // Visibility is updated before the buttons are arranged because the checks
                        // below arrange only visible buttons.
                        this.UpdateNavigationButtonsOnScroll(this.ScrollView.ScrollX, this.ScrollView.ScrollY, true);
                    }

                    double crossLength = isHorizontal ? bounds.Height : bounds.Width;
                    // The arrows overlay the scroll view at both ends of the main axis rather than
                    // shrinking it.
                    if (this.backwardButton?.IsVisible == true)
                    {
                        ((IView)this.backwardButton).Arrange(Strip(0, ButtonSize, 0, crossLength));
                    }

                    if (this.forwardButton?.IsVisible == true)
                    {
                        ((IView)this.forwardButton).Arrange(Strip(mainLength - ButtonSize, ButtonSize, 0, crossLength));
                    }

                    break;
            }

            return bounds.Size;
        }

        private static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as SfToolbar)?.RebuildLayout();
        }

        /// <summary>
        /// MoreButton and Extended: items are kept in the row while they fit beside the button
        /// (<see cref="SfToolbarLayout.AddRemoveChildren"/>); the rest become <see cref="MoreItems"/>, shown by the
        /// button; in Extended mode they also go into the extra row, which the button opens.
        /// </summary>
        private Size MeasureOverflowItems(double widthConstraint, double heightConstraint)
        {
            bool isHorizontal = this.IsHorizontal;
            bool isExtended = this.OverflowMode == ToolbarItemOverflowMode.Extended;
            double mainLength = isHorizontal ? widthConstraint : heightConstraint;
            // With an unbounded main axis the overflow split is skipped and the previous MoreItems
            // are kept.
            if (double.IsFinite(mainLength))
            {
                this.ToolbarLayout!.AddRemoveChildren(mainLength, ButtonSize, out var moreItems);
                this.MoreItems = moreItems;
            }

            // No button while an overlay hides the main content, even with overflow items.
            bool hasMoreItems = this.isMainContentVisible && this.MoreItems?.Count > 0;
            if (this.overflowButton != null)
            {
                this.overflowButton.IsVisible = hasMoreItems;
            }

            double rowCross = isHorizontal ? heightConstraint : widthConstraint;
            if (isExtended)
            {
                rowCross = RowSize;
                // Only items whose view is not yet in the rows are added, so repeated measure
                // passes do not add them again; non-SfToolbarItem entries use their DefaultView.
                var newItems = this.MoreItems?.Where(i => (i is SfToolbarItem item ? ToolbarHelper.GetView(item) : i.DefaultView)?.Parent != this.MultiRowLayout).ToList();
                if (newItems?.Count > 0)
                {
                    ToolbarHelper.AddLayoutChildren(newItems, this, this.MultiRowLayout);
                }

                // The row shows only when there is overflow and the button has toggled it open.
                this.MultiRowLayout!.IsVisible = hasMoreItems && this.isExtendedRowOpen;
            }

            var rowSize = ((IView)this.ToolbarLayout!).Measure(isHorizontal ? widthConstraint : rowCross, isHorizontal ? rowCross : heightConstraint);
            ((IView?)this.overflowButton)?.Measure(ButtonSize, ButtonSize);
            double cross = isHorizontal ? rowSize.Height : rowSize.Width;
            if (this.MultiRowLayout?.IsVisible == true)
            {
                // The rows are measured with an unbounded cross axis so they can take as many rows
                // as needed.
                var rows = ((IView)this.MultiRowLayout).Measure(isHorizontal ? widthConstraint : double.PositiveInfinity, isHorizontal ? double.PositiveInfinity : heightConstraint);
                // Example: horizontal with two rows of 48 and no spacing gives a height of 56 + 96
                // = 152.
                cross = RowSize + (isHorizontal ? rows.Height : rows.Width);
            }

            return isHorizontal ? new Size(rowSize.Width, cross) : new Size(cross, rowSize.Height);
        }

        private ToolbarIconButton CreateButton(SfIcon icon, string buttonText, Action action)
        {
            var textStyle = new TextStyle { TextColor = Color.FromArgb("#49454F"), FontSize = 24 };
            // Buttons start hidden at a fixed 48 by 48 and are added as toolbar children, which is
            // what lets RebuildLayout remove them.
            var button = new ToolbarIconButton(new SfIconView(icon, textStyle, string.Empty, textStyle.TextColor, textStyle.TextColor, false, false, null, false, null), buttonText, this)
            {
                IsVisible = false,
                WidthRequest = ButtonSize,
                HeightRequest = ButtonSize,
            };
            var tap = new TapGestureRecognizer();
            // The tap runs the given action; the IToolbar OnEnterClick methods call the same
            // actions.
            tap.Tapped += (s, e) => action();
            button.GestureRecognizers.Add(tap);
            this.Add(button);
            return button;
        }

        /// <summary>
        /// Scrolls one viewport length backward (-1) or forward (1).
        /// </summary>
        private void ScrollBy(int direction)
        {
            if (this.ScrollView == null)
            {
                return;
            }

            // Example: a 200 wide view at ScrollX 50 scrolls forward to 250; the cross axis is
            // pinned to 0.
            var step = direction * (this.IsHorizontal ? this.ScrollView.Width : this.ScrollView.Height);
            this.ScrollView.ScrollTo(this.IsHorizontal ? this.ScrollView.ScrollX + step : 0, this.IsHorizontal ? 0 : this.ScrollView.ScrollY + step);
        }

        /// <summary>
        /// Lists the overflow items in the more drop-down below the more button; picking one taps it.
        /// </summary>
        private void OpenMoreItems()
        {
            if (this.overflowButton == null || this.MoreItems == null || this.MoreItems.Count == 0)
            {
                return;
            }

            var list = new VerticalStackLayout();
            // Only SfToolbarItem overflow items get an entry; other item kinds are left out of the
            // drop-down.
            foreach (var item in this.MoreItems.OfType<SfToolbarItem>())
            {
                var view = new MoreItemView(item, this.OnMoreItemTapped);
                // Stored on the item so later UpdateMoreItemView calls with no view can find this
                // entry.
                item.MoreItemView = view;
                ((IToolbar)this).UpdateMoreItemView(view, item);
                list.Add(view);
            }

            this.morePopup ??= new SfPopup { ShowHeader = false, ShowFooter = false, AnimationMode = PopupAnimationMode.None };
            // A fresh list is built on every open, so entries match the current overflow items and
            // selection.
            this.morePopup.ContentTemplate = new DataTemplate(() => list);
            this.morePopup.ShowRelativeToView(this.overflowButton, this.IsHorizontal ? PopupRelativePosition.AlignBottom : PopupRelativePosition.AlignToRightOf);
        }

        private void OnMoreItemTapped(SfToolbarItem toolbarItem)
        {
            if (this.morePopup != null)
            {
                this.morePopup.IsOpen = false;
            }

            // Read before UpdateToolbarSelection so the tapped event and the later refresh use the
            // item selected before this tap.
            var previous = this.PreviousSelectedItem;
            ((IToolbarView)this).InvokeTappedEvent(toolbarItem, previous);
            ToolbarHelper.UpdateToolbarSelection(this, toolbarItem);
            // Refreshes the entries of both the tapped and the earlier item so the drop-down
            // reflects the new selection.
            foreach (var item in new[] { toolbarItem, previous })
            {
                if (item != null)
                {
                    ((IToolbar)this).UpdateMoreItemView(null, item);
                }
            }
        }

        private void ToggleExtendedRow()
        {
            // Only flips the flag; the next measure pass shows or hides the row.
            this.isExtendedRowOpen = !this.isExtendedRowOpen;
            this.InvalidateMeasure();
        }

        private void OnToolbarPropertyChanged(object? sender, ToolbarPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.Items))
            {
                // Items was replaced, so change notifications move to the new collection before
                // rebuilding.
                this.SubscribeItems();
                this.RebuildLayout();
            }
            else if (e.PropertyName == nameof(this.ItemSpacing))
            {
                this.ToolbarLayout?.OnItemSpacingChanged();
                this.UpdateOnSizeChanged();
            }
            else
            {
                this.UpdateOnSizeChanged();
            }
        }

        private void SubscribeItems()
        {
            if (this.subscribedItems is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= this.OnItemsCollectionChanged;
            }

            this.subscribedItems = this.Items;
            // A collection without change notifications, such as a plain List, is not observed;
            // editing it does not rebuild the layout.
            if (this.subscribedItems is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += this.OnItemsCollectionChanged;
            }
        }

        private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            this.RebuildLayout();
        }

        /// <summary>
        /// Throws the layout away and builds it again for the current items, orientation and overflow mode; overlay
        /// toolbars and the back icon stay.
        /// </summary>
        private void RebuildLayout()
        {
            // Nothing to rebuild until InitializeToolbarLayout has built the first layout.
            if (this.ToolbarLayout == null)
            {
                return;
            }

            this.ToolbarLayout.UpdateLayout(true);
            // Clearing the rows removes the item views placed there before they are handed to the
            // new layout.
            this.MultiRowLayout?.Clear();
            // Overlay toolbars and the back icon are not in this list, so they survive the
            // rebuild.
            foreach (var view in new View?[] { this.ScrollView, this.ToolbarLayout, this.MultiRowLayout, this.backwardButton, this.forwardButton, this.overflowButton })
            {
                if (view != null)
                {
                    this.Children.Remove(view);
                }
            }

            // Cleared because InitializeToolbarLayout sets a scroll view only in scroll modes; a
            // stale one would otherwise still be measured and toggled.
            this.ScrollView = null!;
            this.MultiRowLayout = null;
            this.backwardButton = this.forwardButton = this.overflowButton = null;
            this.MoreItems = null;
            this.SetToolbarItemParent();
            ((IToolbar)this).InitializeToolbarLayout();
            // Reapplies the overlay state so a rebuild while an overlay is shown keeps the new
            // content hidden.
            this.SetMainContentVisible(this.isMainContentVisible);
        }
    }
}
