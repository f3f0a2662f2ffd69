/*
 * Provides the shared base for a toolbar view and its nested overlay toolbars. It holds the
 * bindable item, spacing, tooltip, selection and command properties, and reports their changes
 * through an internal property-changed event. It also implements the view-side interface that the
 * item layout calls back into. When a handler is attached, the base assigns item parents, builds
 * an SfToolbarLayout, and then replays any selection that was set before item views existed.
 * Multiple-selection edits flow from the public SelectedItems collection into
 * InternalSelectedItems, and a selection-changed notification follows, in most paths only when the
 * selected count changes. Tap, touch and long-press notifications go to the event when it has
 * handlers and otherwise to the matching command.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Popup;
using static Microsoft.Maui.Primitives.Dimension;
using System.Windows.Input;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Base type shared by the main toolbar and overlay toolbars. Members that depend on
    /// orientation, overflow, corner radius or the glass effect read them from this instance when
    /// it is an SfToolbar, and otherwise from a parent SfToolbar.
    /// </summary>
    public abstract class ToolBarBase : SfView, IToolbarView, ITouchListener
    {
        #region Fields

        /// <summary>
        /// Fixed extent of the back icon, in device-independent units, along the toolbar's main
        /// axis. UpdateBackIconSize subtracts it from the measure size and
        /// ArrangeBackIconAndContent uses it to offset content, so the two must keep using the same
        /// value.
        /// </summary>
        internal const double BackButtonSize = 56;
        /// <summary>
        /// The selection actually applied to item views in multiple mode. It holds only items that
        /// are in Items, have no overlay toolbar and were selected through AddSelectedItems, so it
        /// can be smaller than or ordered differently from SelectedItems. Selection-changed
        /// notifications are computed from snapshots of this list.
        /// </summary>
        internal readonly ObservableCollection<SfToolbarItem> InternalSelectedItems;

        /// <summary>
        /// Padding reported through IToolbarView; readers outside this class can overwrite it
        /// through the interface setter.
        /// </summary>
        internal double DefaultPadding { get; set; } = 20;
        /// <summary>
        /// Running list of selected items used by the single-selection path. OnSelectedItemChanged
        /// removes the previous item from it when the selection is cleared and reports the before
        /// and after lists.
        /// </summary>
        internal List<SfToolbarItem> SelectedToolbarItem { get; set; } = new List<SfToolbarItem>();
        #endregion

        #region Bindable properties

        /// <summary>
        /// Identifies the <see cref="Items"/> dependency property.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(IList<BaseToolbarItem>), typeof(ToolBarBase), null, BindingMode.OneWay, null, OnItemsChanged, null, null, bindable => new ObservableCollection<BaseToolbarItem>());

        /// <summary>
        /// Identifies the <see cref="ItemSpacing"/> dependency property.
        /// </summary>
        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(ToolBarBase), null, BindingMode.OneWay, null, OnItemSpacingChanged, null, null, bindable => 16d);

        /// <summary>
        /// Identifies the <see cref="ToolTipSettings"/> dependency property.
        /// </summary>
        public static readonly BindableProperty ToolTipSettingsProperty =
            BindableProperty.Create(nameof(ToolTipSettings), typeof(ToolbarToolTipSettings), typeof(ToolBarBase), null, BindingMode.OneWay, null, OnToolTipSettingsChanged, null, null, bindable => new ToolbarToolTipSettings());

        /// <summary>
        /// Identifies the <see cref="TappedCommand"/> bindable property
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ToolBarBase));

        /// <summary>
        /// Identifies the <see cref="SelectionChangedCommand"/> bindable property
        /// </summary>
        public static readonly BindableProperty SelectionChangedCommandProperty =
            BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(ToolBarBase));

        /// <summary>
        /// Identifies the <see cref="ItemTouchInteractionCommand"/> bindable property
        /// </summary>
        public static readonly BindableProperty ItemTouchInteractionCommandProperty =
            BindableProperty.Create(nameof(ItemTouchInteractionCommand), typeof(ICommand), typeof(ToolBarBase));

        /// <summary>
        /// Identifies the <see cref="ItemLongPressedCommand"/> bindable property
        /// </summary>
        public static readonly BindableProperty ItemLongPressedCommandProperty =
            BindableProperty.Create(nameof(ItemLongPressedCommand), typeof(ICommand), typeof(ToolBarBase));


        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> dependency property.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(ToolbarSelectionMode), typeof(ToolBarBase), ToolbarSelectionMode.Single, BindingMode.OneWay, null, OnSelectionModePropertyChanged);


        /// <summary>
        /// Identifies the <see cref="DividedLineStrokeThickness"/> dependency property.
        /// </summary>
        public static readonly BindableProperty DividedLineStrokeThicknessProperty =
            BindableProperty.Create(nameof(DividedLineStrokeThickness), typeof(double), typeof(ToolBarBase), 1d, BindingMode.OneWay, null, OnDividedLineStrokeThicknessChanged);


        /// <summary>
        /// Identifies the <see cref="DividedLineStroke"/> dependency property.
        /// </summary>
        public static readonly BindableProperty DividedLineStrokeProperty =
            BindableProperty.Create(nameof(DividedLineStroke), typeof(Color), typeof(ToolBarBase), null, BindingMode.OneWay, null, OnDividedLineStrokeChanged, null, null, bindable => Color.FromRgba("#CAC4D0"));

        /// <summary>
        /// Identifies the <see cref="SelectionCornerRadius"/> dependency property.
        /// </summary>
        public static readonly BindableProperty SelectionCornerRadiusProperty =
            BindableProperty.Create(nameof(SelectionCornerRadius), typeof(double), typeof(ToolBarBase), 4d, BindingMode.OneWay, null, OnSelectionCornerRadiusChanged);

        /// <summary>
        /// Identifies the <see cref="SelectedItems"/> dependency property.
        /// </summary>
        public static readonly BindableProperty SelectedItemsProperty =
            BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<SfToolbarItem>), typeof(ToolBarBase), null, BindingMode.OneWay, null, OnSelectedItemsChanged, null, null, bindable => new ObservableCollection<SfToolbarItem>());

        /// <summary>
        /// Identifies the <see cref="SelectedItem"/> dependency property.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(SfToolbarItem), typeof(ToolBarBase), null, BindingMode.OneWay, null, OnSelectedItemChanged);

        #endregion

        #region Constructor

        /// <summary>
        /// Initialises InternalSelectedItems first, because the collection handlers below and later
        /// selection updates read it unconditionally.
        /// </summary>
        internal ToolBarBase()
        {
            InternalSelectedItems = new();
            // Registers this view for raw pointer events so that OnTouch can forward them to a
            // visible overlay toolbar.
            this.AddTouchListener(this);
            // The default SelectedItems collection comes from the property's default value
            // creator, and OnSelectedItemsChanged does not run for a default value. Without this
            // subscription, edits to that initial collection would never reach
            // InternalSelectedItems.
            if (SelectedItems != null)
            {
                SelectedItems.CollectionChanged += OnSelectedItemsCollectionChanged;
            }
        }
        #endregion

        #region IToolbarView

        /// <summary>
        /// Resolves to null when this instance does not implement IToolbar. Callers such as
        /// TriggerTapCommand and OnHandlerChanged then fall back to local behaviour.
        /// </summary>
        IToolbar IToolbarView.ToolbarView => this as IToolbar;

        double IToolbarView.DefaultPadding { get => DefaultPadding; set => DefaultPadding = value; }

        IList<BaseToolbarItem> IToolbarView.ToolbarItems { get => Items; set => Items = value; }

        ObservableCollection<SfToolbarItem> IToolbarView.SelectedItems { get => SelectedItems; set => SelectedItems = value; }

        ObservableCollection<BaseToolbarItem> IToolbarView.LeadingItems { get => LeadingItems; set => LeadingItems = value; }

        ObservableCollection<BaseToolbarItem> IToolbarView.TrailingItems { get => TrailingItems; set => TrailingItems = value; }

        ObservableCollection<BaseToolbarItem> IToolbarView.CenterItems { get => CenterItems; set => CenterItems = value; }

        SfInteractiveScrollView IToolbarView.ScrollView { get => ScrollView; set => ScrollView = value; }

        /// <summary>
        /// Resolution order: this instance if it is an SfToolbar, then its parent SfToolbar (the
        /// case for a nested overlay toolbar), and otherwise Horizontal.
        /// </summary>
        ToolbarOrientation IToolbarView.Orientation
        {
            get
            {
                if (this is SfToolbar toolbar)
                {
                    return toolbar.Orientation;
                }
                else if (Parent is SfToolbar parentToolbar)
                {
                    return parentToolbar.Orientation;
                }

                return ToolbarOrientation.Horizontal;
            }
        }

        /// <summary>
        /// Follows the same lookup order as Orientation and falls back to Scroll when neither this
        /// view nor its parent is an SfToolbar.
        /// </summary>
        ToolbarItemOverflowMode IToolbarView.OverflowMode
        {
            get
            {
                if (this is SfToolbar toolbar)
                {
                    return toolbar.OverflowMode;
                }
                else if (Parent is SfToolbar parentToolbar)
                {
                    return parentToolbar.OverflowMode;
                }

                return ToolbarItemOverflowMode.Scroll;
            }
        }

        ToolbarToolTipSettings IToolbarView.ToolTipSettings => this.ToolTipSettings;

        double IToolbarView.ItemSpacing => ItemSpacing;

        SfToolbarItem IToolbarView.PreviousSelectedItem { get => PreviousSelectedItem; set => PreviousSelectedItem = value; }

        ToolbarSelectionMode IToolbarView.SelectionMode { get => this.SelectionMode; set => this.SelectionMode = value; }

        double IToolbarView.SelectionCornerRadius { get => this.SelectionCornerRadius; set => this.SelectionCornerRadius = value; }

        SfToolbarLayout IToolbarView.ToolbarLayout { get => ToolbarLayout; set => ToolbarLayout = value; }
        View IToolbarView.BackIcon { get => BackIcon; set => BackIcon = value; }


        SfToolbarItem IToolbarView.SelectedItem { get => SelectedItem; set => SelectedItem = value; }

        List<SfToolbarItem> IToolbarView.SelectedToolbarItem { get => SelectedToolbarItem; set => SelectedToolbarItem = value; }

        /// <summary>
        /// Uses the same self-then-parent lookup; a view with no SfToolbar in either place reports
        /// false.
        /// </summary>
        bool IToolbarView.EnableLiquidGlassEffect => (this as SfToolbar)?.EnableLiquidGlassEffect ?? ((Parent as SfToolbar)?.EnableLiquidGlassEffect ?? false);

        /// <summary>
        /// Uses the same self-then-parent lookup, defaulting to a radius of 0.
        /// </summary>
        double IToolbarView.CornerRadius => (this as SfToolbar)?.CornerRadius ?? ((Parent as SfToolbar)?.CornerRadius ?? 0);

        /// <summary>
        /// Uses the effective flow direction rather than this view's own FlowDirection, so an
        /// inherited right-to-left setting also counts.
        /// </summary>
        bool IToolbarView.IsRTL => ToolbarHelper.GetEffectiveFlowDirection(this) == FlowDirection.RightToLeft;

        #endregion

        #region Internal Properties

        /// <summary>
        /// The item whose view was last given single selection. OnSelectedItemChanged and
        /// InitializeToolbarLayout compare the new SelectedItem against it to clear or skip the old
        /// visual state.
        /// </summary>
        internal SfToolbarItem PreviousSelectedItem { get; set; }

        /// <summary>
        /// Optional view shown while an overlay toolbar is open. A null value disables both
        /// back-icon sizing and touch forwarding in OnTouch.
        /// </summary>
        internal View BackIcon { get; set; }

        /// <summary>
        /// Created lazily in OnHandlerChanged. A null value there is the signal that the layout
        /// still has to be built.
        /// </summary>
        internal SfToolbarLayout ToolbarLayout { get; set; }

        internal ObservableCollection<BaseToolbarItem> LeadingItems { get; set; }

        internal ObservableCollection<BaseToolbarItem> TrailingItems { get; set; }

        internal ObservableCollection<BaseToolbarItem> CenterItems { get; set; }

        internal SfInteractiveScrollView ScrollView { get; set; }

        #endregion

        #region Events

        public event EventHandler<ToolbarTappedEventArgs> Tapped;

        public event EventHandler<ToolbarSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<ToolbarItemTouchInteractionEventArgs> ItemTouchInteraction;

        public event EventHandler<ToolbarItemLongPressedEventArgs> ItemLongPressed;

        /// <summary>
        /// Carries every bindable property change from RaisePropertyChanged to listeners that
        /// relayout or restyle the toolbar. Items, SelectionMode and SelectionCornerRadius also
        /// pass their previous value.
        /// </summary>
        internal event EventHandler<ToolbarPropertyChangedEventArgs> ToolbarPropertyChanged;

        /// <summary>
        /// Re-raised from OnScrollViewScrollChanged with the scroll view as sender, before the
        /// navigation buttons are updated.
        /// </summary>
        internal event EventHandler<ScrollChangedEventArgs> ScrollChanged;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the toolbar item collection.
        /// </summary>
        public IList<BaseToolbarItem> Items
        {
            get { return (IList<BaseToolbarItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the spacing value between the toolbar items.
        /// </summary>
        public double ItemSpacing
        {
            get { return (double)GetValue(ItemSpacingProperty); }
            set { SetValue(ItemSpacingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of <see cref="ToolbarToolTipSettings"/> class.
        /// </summary>
        public ToolbarToolTipSettings ToolTipSettings
        {
            get { return (ToolbarToolTipSettings)GetValue(ToolTipSettingsProperty); }
            set { SetValue(ToolTipSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that controls tap behavior by enabling single or multiple selection when tapping toolbar items, allowing users to toggle selections.
        /// </summary>
        public ToolbarSelectionMode SelectionMode
        {
            get { return (ToolbarSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that defines the stroke brush of divided line which is applicable when toolbar is divided by <see cref="ToolBarBase.SelectionMode" /> as <see cref="ToolbarSelectionMode.Multiple"/>.
        /// </summary>
        public Color DividedLineStroke
        {
            get { return (Color)GetValue(DividedLineStrokeProperty); }
            set { SetValue(DividedLineStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that defines the stroke thickness of divided line which is applicable when toolbar is divided by <see cref="ToolBarBase.SelectionMode" /> as <see cref="ToolbarSelectionMode.Multiple"/>.
        /// </summary>
        public double DividedLineStrokeThickness
        {
            get { return (double)GetValue(DividedLineStrokeThicknessProperty); }
            set { SetValue(DividedLineStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that defines the corner radius of selection when <see cref="IsSelected"/> is enabled. It is applicable for each toolbar item.
        /// </summary>
        public double SelectionCornerRadius
        {
            get { return (double)GetValue(SelectionCornerRadiusProperty); }
            set { SetValue(SelectionCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of selected toolbar items in multiple selection mode.
        /// </summary>
        public ObservableCollection<SfToolbarItem> SelectedItems
        {
            get { return (ObservableCollection<SfToolbarItem>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected toolbar item in single selection mode.
        /// </summary>
        public SfToolbarItem SelectedItem
        {
            get { return (SfToolbarItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }


        /// <summary>
        /// Gets or sets a command that invokes when the user taps toolbar item.
        /// </summary>
        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the behaviour the toolbar selection. It will execute when toolbar item selection is changed.
        /// </summary>
        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the behaviour the toolbar item touch interaction.
        /// </summary>
        public ICommand ItemTouchInteractionCommand
        {
            get { return (ICommand)GetValue(ItemTouchInteractionCommandProperty); }
            set { SetValue(ItemTouchInteractionCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the behaviour the toolbar item long pressed interaction.
        /// </summary>
        public ICommand ItemLongPressedCommand
        {
            get { return (ICommand)GetValue(ItemLongPressedCommandProperty); }
            set { SetValue(ItemLongPressedCommandProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Forwards pointer input to each overlay toolbar child, but only while the back icon
        /// exists and is visible, which is when an overlay is showing. Without a back icon, touches
        /// are not forwarded at all.
        /// </summary>
        public void OnTouch(Syncfusion.Maui.Core.Internals.PointerEventArgs e)
        {
            if (BackIcon == null)
                return;

            if (BackIcon.IsVisible)
            {
                foreach (var child in Children)
                {
                    if (child is SfOverlayToolbar overlayToolbar)
                        overlayToolbar.OnTouchInteraction(e);
                }
            }
        }

        /// <summary>
        /// Hands the overlay toolbar the main item collection before the tap is raised, so the
        /// overlay can reach the items it replaces.
        /// </summary>
        void IToolbarView.InvokeTappedEvent(SfToolbarItem toolbarItem, SfToolbarItem previousToolbarItem)
        {
            if (toolbarItem.OverlayToolbar != null)
            {
                toolbarItem.OverlayToolbar.MainToolbarItems = Items;
            }

            (this as IToolbarView).TriggerTapCommand(new ToolbarTappedEventArgs { NewToolbarItem = toolbarItem, PreviousToolbarItem = previousToolbarItem });
        }

        /// <summary>
        /// The tap is considered observable when either an event handler or a command is attached.
        /// Each of the other CanRaise methods applies the same rule to its own event and command.
        /// </summary>
        bool IToolbarView.CanRaiseTapCommand()
        {
            return this.Tapped != null || TappedCommand != null;
        }

        /// <summary>
        /// The overlay toolbar is shown before the listener check, so tapping an item that has an
        /// overlay opens it even when nobody handles Tapped. An attached event takes precedence:
        /// the command runs only when the event has no handlers, and then only if CanExecute
        /// returns true.
        /// </summary>
        void IToolbarView.TriggerTapCommand(ToolbarTappedEventArgs tappedEventArgs)
        {
            var toolbarInterface = (this as IToolbarView).ToolbarView;
            if (toolbarInterface != null)
                toolbarInterface.ShowOverlayToolbar(tappedEventArgs);
            // Past this check, at least one of Tapped or TappedCommand is non-null, so when Tapped
            // is null the command dereference below is guarded.
            if (!(this as IToolbarView).CanRaiseTapCommand())
                return;
            if (Tapped != null)
            {
                Tapped(this, tappedEventArgs);
            }
            else if (TappedCommand.CanExecute(tappedEventArgs))
            {
                TappedCommand.Execute(tappedEventArgs);
            }
        }

        /// <summary>
        /// Follows the same event-first, command-second rule as TriggerTapCommand. This differs
        /// from the internal InvokeSelectionChangedEvent, which raises both the event and the
        /// command.
        /// </summary>
        void IToolbarView.TriggerSelectionChangedCommand(ToolbarSelectionChangedEventArgs toolbarSelectionChangedEventArgs)
        {
            if (!(this as IToolbarView).CanRaiseSelectionChangedCommand())
                return;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, toolbarSelectionChangedEventArgs);
            }
            else if (SelectionChangedCommand.CanExecute(toolbarSelectionChangedEventArgs))
            {
                SelectionChangedCommand.Execute(toolbarSelectionChangedEventArgs);
            }
        }

        /// <summary>
        /// Argument order here is new then old, the reverse of the internal overload with the same
        /// name. The event args are built with named properties, so the order only matters at call
        /// sites.
        /// </summary>
        void IToolbarView.InvokeSelectionChangedEvent(List<SfToolbarItem> newToolbarItems, List<SfToolbarItem> oldToolbarItems)
        {
            (this as IToolbarView).TriggerSelectionChangedCommand(new ToolbarSelectionChangedEventArgs { NewToolbarItems = newToolbarItems, OldToolbarItems = oldToolbarItems });
        }

        void IToolbarView.InvokeTouchEvent(SfToolbarItem toolbarItem, ToolbarItemPointerActions pointerAction)
        {
            (this as IToolbarView).TriggerTouchCommand(new ToolbarItemTouchInteractionEventArgs { ToolbarItem = toolbarItem, PointerActions = pointerAction });
        }

        void IToolbarView.InvokeLongPressEvent(SfToolbarItem toolbarItem)
        {
            (this as IToolbarView).TriggerLongPressCommand(new ToolbarItemLongPressedEventArgs { ToolbarItem = toolbarItem });
        }

        bool IToolbarView.CanRaiseTouchCommand()
        {
            return ItemTouchInteraction != null || ItemTouchInteractionCommand != null;
        }

        bool IToolbarView.CanRaiseLongPressCommand()
        {
            return ItemLongPressed != null || ItemLongPressedCommand != null;
        }

        /// <summary>
        /// Event first, then the command if CanExecute allows, as in the other triggers.
        /// </summary>
        void IToolbarView.TriggerTouchCommand(ToolbarItemTouchInteractionEventArgs touchedEventArgs)
        {
            if (!(this as IToolbarView).CanRaiseTouchCommand())
                return;

            if (ItemTouchInteraction != null)
            {
                ItemTouchInteraction(this, touchedEventArgs);
            }
            else if (ItemTouchInteractionCommand.CanExecute(touchedEventArgs))
            {
                ItemTouchInteractionCommand.Execute(touchedEventArgs);
            }
        }

        /// <summary>
        /// Event first, then the command if CanExecute allows, as in the other triggers.
        /// </summary>
        void IToolbarView.TriggerLongPressCommand(ToolbarItemLongPressedEventArgs longPressedEventArgs)
        {
            if (!(this as IToolbarView).CanRaiseLongPressCommand())
                return;

            if (ItemLongPressed != null)
            {
                ItemLongPressed(this, longPressedEventArgs);
            }
            else if (ItemLongPressedCommand.CanExecute(longPressedEventArgs))
            {
                ItemLongPressedCommand.Execute(longPressedEventArgs);
            }
        }
        bool IToolbarView.CanRaiseSelectionChangedCommand()
        {
            return SelectionChanged != null || SelectionChangedCommand != null;

        }

        /// <summary>
        /// Pressing Enter on the overlay's back button has the same effect as tapping the back
        /// icon; both restore the main toolbar through the helper.
        /// </summary>
        void IToolbarView.OverlayButtonOnEnterClick()
        {
            ToolbarHelper.ReturnMainToolbarVisibility(this);
        }

        /// <summary>
        /// Returns null before the layout is built.
        /// </summary>
        SfToolbarItem IToolbarView.GetPreviousSelectedItem()
        {
            return ToolbarLayout?.GetPreviousSelectedItem();
        }

        /// <summary>
        /// Does nothing before the layout is built.
        /// </summary>
        void IToolbarView.UpdatePreviousSelectedItem(SfToolbarItem previousSelectedItem)
        {
            ToolbarLayout?.UpdatePreviousSelectedItem(previousSelectedItem);
        }

        /// <summary>
        /// Subscribers to ScrollChanged are notified before the navigation buttons are refreshed.
        /// The buttons update only in NavigationButtons overflow mode and only when this instance
        /// is an SfToolbar.
        /// </summary>
        internal void OnScrollViewScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollChanged?.Invoke(sender, e);

            if ((this as IToolbarView).OverflowMode == ToolbarItemOverflowMode.NavigationButtons)
            {
                (this as SfToolbar)?.UpdateNavigationButtonsOnScroll(e.ScrollX, e.ScrollY, false);
            }
        }

        /// <summary>
        /// Tears the visual tree down from the outside in. The children are copied with ToList
        /// before removal because removing from the collection being enumerated would throw.
        /// </summary>
        internal void Dispose()
        {
            foreach (var child in Children.ToList())
                this.Children.Remove(child);

            if (ToolbarLayout != null)
            {
                // Walks backwards so that removing a view does not shift the indices still to be
                // visited; for example, with 3 children the loop removes indices 2, 1 and 0 in
                // that order.
                for (int i = ToolbarLayout.Count() - 1; i >= 0; i--)
                {
                    if (ToolbarLayout.Children[i] is View view)
                        ToolbarLayout.Remove(view);
                }

                ToolbarLayout.Clear();
                // Clearing the reference lets the next OnHandlerChanged see a null layout and
                // build a fresh one.
                ToolbarLayout = null;
            }

            Children.Clear();

            ToolbarLayout?.Clear();
        }

        /// <summary>
        /// Sets the parent for toolbar items if not already set
        /// </summary>
        internal void SetToolbarItemParent()
        {
            foreach (var item in Items)
            {
                if (item.Parent == null)
                    item.Parent = this;
            }
        }

        /// <summary>
        /// Removes the parent from all toolbar items
        /// </summary>
        internal void RemoveToolbarItemParent()
        {
            foreach (var item in Items)
            {
                if (item.Parent != null)
                {
                    item.Parent= null;
                } 
            }
        }

        /// <summary>
        /// Places each visible child inside bounds. The back icon gets a BackButtonSize strip at
        /// the start or end. The scroll view or item layout is offset past that strip and the
        /// divider and shrunk by both. An overlay toolbar is offset but keeps the full size, and
        /// any other child fills bounds. Example, horizontal, bounds (0,0,400,56), divider 1,
        /// Start: back icon (0,0,56,56), content (57,0,343,56). With End: back icon (344,0,56,56),
        /// content (0,0,343,56).
        /// </summary>
        internal void ArrangeBackIconAndContent(Rect bounds, bool isHorizontal)
        {
            Rect rect;
            // The alignment is captured from any visible overlay toolbar met during this same
            // loop. It affects only children that come after that overlay in Children, so child
            // order decides whether the back icon and content use Start or End.
            OverlayToolbarBackIconPosition position = OverlayToolbarBackIconPosition.Start;
            foreach (var view in Children)
            {
                if (view != null && view.IsVisible)
                {
                    if (view is SfOverlayToolbar overlayToolbar)
                    {
                        position = overlayToolbar.BackIconAlignment;
                    }
                    if (view == BackIcon)
                    {
                        double width, height, x, y;
                        if (isHorizontal)
                        {
                            width = BackButtonSize;
                            height = bounds.Height;
                            // For End, the icon is placed relative to the width alone, e.g.
                            // bounds.Width 400 gives x = 344.
                            x = position == OverlayToolbarBackIconPosition.Start ? bounds.X : (bounds.Width - width);
                            y = bounds.Y;
                        }
                        else
                        {
                            width = bounds.Width;
                            height = BackButtonSize;
                            x = bounds.X;
                            y = position == OverlayToolbarBackIconPosition.Start ? bounds.Y : (bounds.Height - height);
                        }
                        rect = new Rect(x, y, width, height);
                    }
                    else if (view is SfInteractiveScrollView || view is SfToolbarLayout)
                    {
                        // The divider thickness is reserved between the back icon and the content.
                        // For example, a thickness of 2 moves the Start content to x = 58 and
                        // makes its width 342 when the width is 400.
                        var dividerHieght = this.DividedLineStrokeThickness;
                        double x, y, width, height;
                        if (isHorizontal)
                        {
                            x = BackIcon != null ? (position == OverlayToolbarBackIconPosition.Start ? bounds.X + BackButtonSize + dividerHieght : bounds.X) : bounds.X;
                            y = bounds.Y;
                            width = bounds.Width - BackButtonSize - dividerHieght;
                            height = bounds.Height;
                        }
                        else
                        {
                            x = bounds.X;
                            y = BackIcon != null ? (position == OverlayToolbarBackIconPosition.Start ? bounds.Y + BackButtonSize + dividerHieght : bounds.Y) : bounds.Y;
                            width = bounds.Width;
                            height = bounds.Height - BackButtonSize - dividerHieght;
                        }
                        rect = new Rect(x, y, width, height);
                    }
                    else if (view is SfOverlayToolbar)
                    {
                        var dividerHieght = this.DividedLineStrokeThickness;
                        double x, y, width, height;
                        if (isHorizontal)
                        {
                            x = BackIcon != null ? (position == OverlayToolbarBackIconPosition.Start ? bounds.X + BackButtonSize + dividerHieght : bounds.X) : bounds.X;
                            y = bounds.Y;
                            width = bounds.Width;
                            height = bounds.Height;
                        }
                        else
                        {
                            x = bounds.X;
                            y = BackIcon != null ? (position == OverlayToolbarBackIconPosition.Start ? bounds.Y + BackButtonSize + dividerHieght : bounds.Y) : bounds.Y; ;
                            width = bounds.Width;
                            height = bounds.Height;
                        }
                        rect = new Rect(x, y, width, height);
                    }
                    else
                    {
                        rect = bounds;
                    }

                    view.Arrange(rect);
                }
            }
        }

        /// <summary>
        /// Adjusts the caller's available size in place. The back icon is added as a child and
        /// wired for taps only the first time; later calls skip that step because Children already
        /// contains it. Example: horizontal with width 400 leaves 344 for the items, and vertical
        /// with height 300 leaves 244.
        /// </summary>
        internal void UpdateBackIconSize(bool isHorizontal, ref double width, ref double height)
        {
            if (BackIcon == null)
            {
                return;
            }
            if (!Children.Contains(BackIcon))
            {
                this.Add(BackIcon);
                // The icon is measured against the size before the reduction below, since that
                // measurement happens before the subtraction.
                BackIcon.Measure(width, height);
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += OnBackIconTapped;
                BackIcon.GestureRecognizers.Add(tapGestureRecognizer);
            }

            if (isHorizontal)
            {
                width = width - BackButtonSize;
            }
            else
            {

                height = height - BackButtonSize;
            }
        }

        /// <summary>
        /// Rebuilds the multiple selection from SelectedItems and notifies listeners only when the
        /// size of InternalSelectedItems changed. Example: with 2 items already applied and
        /// SelectedItems holding those 2 plus 1 new item, the count goes from 2 to 3 and one
        /// notification is raised. A change that keeps the count the same raises nothing.
        /// </summary>
        internal void UpdateAndNotifySelectionChanges()
        {
            var oldItems = new List<SfToolbarItem>(InternalSelectedItems);
            UpdateSelectedItems();
            var newItems = new List<SfToolbarItem>(InternalSelectedItems);
            if (oldItems.Count != newItems.Count)
            {
                InvokeSelectionChangedEvent(oldItems, newItems);
            }
        }

        /// <summary>
        /// Unlike the IToolbarView triggers, this raises the event and then also runs the command
        /// when it is non-null and CanExecute allows, so both listeners can fire for one change.
        /// </summary>
        internal void InvokeSelectionChangedEvent(List<SfToolbarItem> oldToolbarItems, List<SfToolbarItem> newToolbarItems)
        {
            var toolbarSelectionChangedEventArgs = new ToolbarSelectionChangedEventArgs { OldToolbarItems = oldToolbarItems, NewToolbarItems = newToolbarItems };
            if (SelectionChanged != null)
            {
                SelectionChanged(this, toolbarSelectionChangedEventArgs);
            }

            if (SelectionChangedCommand != null && SelectionChangedCommand.CanExecute(toolbarSelectionChangedEventArgs))
            {
                SelectionChangedCommand.Execute(toolbarSelectionChangedEventArgs);
            }
        }

        /// <summary>
        /// Applies each entry of SelectedItems in order, using its position as the insert index.
        /// Entries that are already selected or not present in Items are ignored. An index that
        /// runs past the list end is clamped inside AddSelectedItems.
        /// </summary>
        internal void UpdateSelectedItems()
        {
            // A null collection means nothing should be selected, so the applied selection and its
            // visuals are cleared.
            if (SelectedItems == null)
            {
                ClearSelectedItems();
                return;
            }

            int newIndex = 0;
            foreach (var item in SelectedItems)
            {
                this.AddSelectedItems(item, newIndex);
                newIndex++;
            }
        }

        /// <summary>
        /// Removes the selected look from item views while leaving InternalSelectedItems unchanged,
        /// unlike ClearSelectedItems, which also empties the list.
        /// </summary>
        internal void ClearItemView()
        {
            foreach (var item in this.InternalSelectedItems)
            {
                if (item != null)
                {
                    if (Items.Contains(item))
                    {
                        if (item.DefaultView is DefaultToolbarItemView defaultToolbarItemView)
                        {
                            if (defaultToolbarItemView.IsSelected == true)
                                defaultToolbarItemView?.ClearSelection();
                        }
                    }
                }
            }
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Runs on both attach and detach. When no layout exists yet, items are parented and the
        /// layout is built, through IToolbar when this instance implements it and locally
        /// otherwise. When the handler becomes null, the collection subscriptions are dropped and
        /// each overlay toolbar's layout is disposed.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
            if (ToolbarLayout == null)
            {
                SetToolbarItemParent();

                var toolbarInterface = (this as IToolbarView).ToolbarView;
                if (toolbarInterface != null)
                    toolbarInterface.InitializeToolbarLayout();
                else
                    InitializeToolbarLayout();
            }

            if (Handler == null)
            {
                // Iterates a copy because disposing an overlay's layout may change this view's
                // children.
                foreach (var item in this.Children.OfType<SfOverlayToolbar>().ToList())
                {
                    if (item.InternalSelectedItems != null)
                        item.InternalSelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;

                    if (item.ToolbarLayout != null)
                        item.ToolbarLayout.DisposeToolbarLayout();
                }

                // Matches the subscription made in the constructor and in OnSelectedItemsChanged,
                // so a detached toolbar no longer reacts to edits of the bound collection.
                if (SelectedItems != null)
                {
                    SelectedItems.CollectionChanged -= OnSelectedItemsCollectionChanged;
                }
            }
        }

        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(Items), oldValue);
        }

        private static void OnItemSpacingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(ItemSpacing));
        }

        private static void OnToolTipSettingsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(ToolTipSettings));
        }


        private static void OnSelectionModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(SelectionMode), oldValue);
        }

        private static void OnDividedLineStrokeThicknessChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(DividedLineStrokeThickness));
        }

        private static void OnDividedLineStrokeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(DividedLineStroke));
        }

        private static void OnSelectionCornerRadiusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ToolBarBase)?.RaisePropertyChanged(nameof(SelectionCornerRadius), oldValue);
        }

        /// <summary>
        /// Handles replacement of the whole SelectedItems collection, but only in Multiple mode; in
        /// other modes the subscriptions are left as they were. Setting it to null clears the
        /// applied selection and always raises a notification, even when nothing was selected.
        /// </summary>
        private static void OnSelectedItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not ToolBarBase toolbar || toolbar.SelectionMode != ToolbarSelectionMode.Multiple)
                return;

            if (oldValue is ObservableCollection<SfToolbarItem> oldCollection)
                oldCollection.CollectionChanged -= toolbar.OnSelectedItemsCollectionChanged;

            if (toolbar.SelectedItems == null)
            {
                var oldItems = new List<SfToolbarItem>(toolbar.InternalSelectedItems);
                toolbar.ClearSelectedItems();
                var newItems = new List<SfToolbarItem>(toolbar.InternalSelectedItems);
                toolbar.InvokeSelectionChangedEvent(oldItems, newItems);
                return;
            }

            // The handler is removed before it is added, so a collection that was already
            // subscribed, such as the constructor's default, does not end up with two
            // subscriptions that would apply each change twice.
            toolbar.SelectedItems.CollectionChanged -= toolbar.OnSelectedItemsCollectionChanged;
            toolbar.SelectedItems.CollectionChanged += toolbar.OnSelectedItemsCollectionChanged;
            toolbar.UpdateAndNotifySelectionChanges();
        }

        /// <summary>
        /// Handles single selection and ignores Multiple mode. When the new item has a view, its
        /// selection is applied against the previous item, its overlay toolbar is opened if it has
        /// one, and it becomes the previous item. When the item is null or has no view yet, the
        /// previous item's selection is cleared and a notification reports the list before and
        /// after that item's removal.
        /// </summary>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not ToolBarBase toolbar || toolbar.SelectionMode == ToolbarSelectionMode.Multiple)
                return;

            if (toolbar.SelectedItem != null)
            {
                // An item without a built view cannot show selection yet. InitializeToolbarLayout
                // replays it once the views exist.
                if (toolbar.SelectedItem?.DefaultView != null || toolbar.SelectedItem?.View != null)
                {
                    ToolbarHelper.UpdateItemSelection(toolbar.SelectedItem, toolbar.PreviousSelectedItem, toolbar);
                    if (toolbar.SelectedItem.OverlayToolbar != null)
                    {
                        if (toolbar is SfToolbar sfToolbar)
                        {
                            sfToolbar.ShowOverlayToolbarView(toolbar.SelectedItem.OverlayToolbar);
                        }
                    }

                    toolbar.PreviousSelectedItem = toolbar.SelectedItem;
                    return;
                }
            }
            if (toolbar.PreviousSelectedItem != null)
            {
                (toolbar?.PreviousSelectedItem?.DefaultView as DefaultToolbarItemView)?.ClearSelection();
                // The list is copied before the removal so that the old and new notification
                // values differ. Otherwise both would refer to the same list.
                var fromSelectedToolbarItems = toolbar?.SelectedToolbarItem?.ToList();
                toolbar?.SelectedToolbarItem?.Remove(toolbar.PreviousSelectedItem);
                toolbar?.InvokeSelectionChangedEvent(fromSelectedToolbarItems, toolbar.SelectedToolbarItem);
            }
        }

        /// <summary>
        /// Single funnel for bindable property callbacks. The old value defaults to null for
        /// properties whose listeners do not need it.
        /// </summary>
        private void RaisePropertyChanged(string propertyName, object? oldValue = null)
        {
            ToolbarPropertyChanged?.Invoke(this, new ToolbarPropertyChangedEventArgs(propertyName) { OldValue = oldValue });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the item layout and centres it along the toolbar's main axis. It is centred
        /// horizontally only when a parent SfToolbar is horizontal; with no parent SfToolbar, or a
        /// vertical one, it is centred vertically. Selection set before the views existed is then
        /// applied: Multiple mode replays SelectedItems, otherwise SelectedItem is applied once its
        /// view appears.
        /// </summary>
        private void InitializeToolbarLayout()
        {
            ToolbarLayout = new SfToolbarLayout(this);
            var centerOptions = ToolbarHelper.GetLayoutOptions(ToolbarItemAlignment.Center);

            var parentToolbar = Parent as SfToolbar;

            if (parentToolbar != null && parentToolbar.Orientation == ToolbarOrientation.Horizontal)
            {
                ToolbarLayout.HorizontalOptions = centerOptions;
                ToolbarLayout.VerticalOptions = LayoutOptions.Fill;
            }
            else
            {
                ToolbarLayout.VerticalOptions = centerOptions;
                ToolbarLayout.HorizontalOptions = LayoutOptions.Fill;
            }

            this.Add(ToolbarLayout);
            // Replays a non-empty multiple selection through the same counting path as runtime
            // changes, so listeners get one notification for the initial selection.
            if (SelectionMode == ToolbarSelectionMode.Multiple && SelectedItems != null && InternalSelectedItems != null && SelectedItems.Count > 0)
            {
                UpdateAndNotifySelectionChanges();
            }
            else if (PreviousSelectedItem?.DefaultView == null && SelectedItem?.DefaultView != null || PreviousSelectedItem?.View == null && SelectedItem?.View != null)
            {
                ToolbarHelper.UpdateItemSelection(SelectedItem, PreviousSelectedItem, this);
                PreviousSelectedItem = SelectedItem;
            }
        }

        /// <summary>
        /// Tapping the back icon closes the overlay and restores the main toolbar through the
        /// helper, the same action as OverlayButtonOnEnterClick.
        /// </summary>
        private void OnBackIconTapped(object sender, TappedEventArgs e)
        {
            ToolbarHelper.ReturnMainToolbarVisibility(this);
        }

        /// <summary>
        /// Mirrors incremental edits of SelectedItems into InternalSelectedItems in Multiple mode.
        /// The last added item is tracked so that changes involving an item with an overlay toolbar
        /// do not raise a selection notification. For most actions a notification follows only when
        /// the count changed; for example, adding one item to two selected items gives counts 2 and
        /// 3 and raises one notification.
        /// </summary>
        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectionMode != ToolbarSelectionMode.Multiple)
                return;
            var oldItems = new List<SfToolbarItem>(InternalSelectedItems);
            // Starts as a fresh item rather than null, so the OverlayToolbar check at the end can
            // run even for Remove and Reset, which never assign it.
            SfToolbarItem toolbarItem = new SfToolbarItem();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (SfToolbarItem newItem in e.NewItems?.OfType<SfToolbarItem>() ?? [])
                    {
                        AddSelectedItems(newItem, e.NewStartingIndex);
                        toolbarItem = newItem;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (SfToolbarItem oldItem in e.OldItems?.OfType<SfToolbarItem>() ?? [])
                    {
                        // An item can appear more than once in SelectedItems. It is unselected
                        // only after its last copy has been removed.
                        if (!SelectedItems.Contains(oldItem))
                        {
                            RemoveSelectedItems(oldItem);
                        }
                    }
                    break;
                // The replaced item is removed and the new one added at the same index. If the old
                // item still appears elsewhere in SelectedItems, it is added again at the end and
                // the common count check below decides the notification. Otherwise a notification
                // is raised directly, without comparing counts, unless the new item has an overlay
                // toolbar.
                case NotifyCollectionChangedAction.Replace:
                    SfToolbarItem oldValue = null;
                    foreach (SfToolbarItem oldItem in e.OldItems?.OfType<SfToolbarItem>() ?? [])
                    {
                        RemoveSelectedItems(oldItem);
                        oldValue = oldItem;
                    }
                    foreach (SfToolbarItem newItem in e.NewItems?.OfType<SfToolbarItem>() ?? [])
                    {
                        AddSelectedItems(newItem, e.NewStartingIndex);
                        toolbarItem = newItem;
                    }
                    if (oldValue != null && SelectedItems.Contains(oldValue))
                        AddSelectedItems(oldValue, InternalSelectedItems.Count);
                    else
                    {
                        var newItems = new List<SfToolbarItem>(InternalSelectedItems);
                        if (toolbarItem?.OverlayToolbar == null)
                            InvokeSelectionChangedEvent(oldItems, newItems);
                        return;
                    }
                    break;

                // Reset carries no old items, so the whole applied selection is cleared from
                // InternalSelectedItems.
                case NotifyCollectionChangedAction.Reset:
                    ClearSelectedItems();
                    break;
            }

            var newToolbarItems = new List<SfToolbarItem>(InternalSelectedItems);
            if (oldItems.Count != newToolbarItems.Count && toolbarItem.OverlayToolbar == null)
            {
                InvokeSelectionChangedEvent(oldItems, newToolbarItems);
            }
        }

        /// <summary>
        /// Selects an item only when it belongs to Items, is not already applied and has no overlay
        /// toolbar. A default view must not already be selected, while an item with a custom view
        /// is always accepted. Out-of-range indices append instead of throwing; for example, index
        /// 5 with 2 selected items, or -1, both insert at position 2.
        /// </summary>
        private void AddSelectedItems(SfToolbarItem item, int index)
        {
            if (Items.Contains(item) && !InternalSelectedItems.Contains(item) && item.OverlayToolbar == null)
            {
                var defaultToolbarItemView = item.DefaultView as DefaultToolbarItemView;
                if (defaultToolbarItemView?.IsSelected == false || item.View != null)
                {
                    defaultToolbarItemView?.UpdateSelection();
                    if (index < 0 || index > InternalSelectedItems.Count)
                    {
                        index = InternalSelectedItems.Count;
                    }
                    InternalSelectedItems.Insert(index, item);
                }
            }
        }

        /// <summary>
        /// Mirror of AddSelectedItems. The item is unselected and removed only when it is in Items,
        /// currently applied and has no overlay toolbar, and either its default view is selected or
        /// it has a custom view.
        /// </summary>
        private void RemoveSelectedItems(SfToolbarItem item)
        {
            if (Items.Contains(item) && InternalSelectedItems.Contains(item) && item.OverlayToolbar == null)
            {
                var defaultToolbarItemView = item.DefaultView as DefaultToolbarItemView;
                if (defaultToolbarItemView?.IsSelected == true || item.View != null)
                {
                    defaultToolbarItemView?.ClearSelection();
                    InternalSelectedItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Clears the selected look only for items still present in Items whose default view is
        /// selected. It then empties the whole list, including items that have since left Items.
        /// </summary>
        private void ClearSelectedItems()
        {
            foreach (var item in InternalSelectedItems)
            {
                if (item != null)
                {
                    if (Items.Contains(item))
                    {
                        if (item.DefaultView is DefaultToolbarItemView defaultToolbarItemView)
                        {
                            if (defaultToolbarItemView.IsSelected == true)
                                defaultToolbarItemView?.ClearSelection();
                        }
                    }
                }
            }
            InternalSelectedItems.Clear();
        }
        #endregion

    }
}
