using System.Collections.ObjectModel;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// What the layouts, item views and helpers need of a toolbar (main or overlay): its items, settings, selection
    /// state and the events they raise through it.
    /// </summary>
    internal interface IToolbarView
    {
        /// <summary>
        /// The main toolbar's own part, or null for an overlay toolbar.
        /// </summary>
        IToolbar ToolbarView { get; }

        double DefaultPadding { get; set; }

        IList<BaseToolbarItem> ToolbarItems { get; set; }

        ObservableCollection<SfToolbarItem> SelectedItems { get; set; }

        ObservableCollection<BaseToolbarItem> LeadingItems { get; set; }

        ObservableCollection<BaseToolbarItem> TrailingItems { get; set; }

        ObservableCollection<BaseToolbarItem> CenterItems { get; set; }

        SfInteractiveScrollView ScrollView { get; set; }

        ToolbarOrientation Orientation { get; }

        ToolbarItemOverflowMode OverflowMode { get; }

        ToolbarToolTipSettings ToolTipSettings { get; }

        double ItemSpacing { get; }

        SfToolbarItem PreviousSelectedItem { get; set; }

        ToolbarSelectionMode SelectionMode { get; set; }

        double SelectionCornerRadius { get; set; }

        SfToolbarLayout ToolbarLayout { get; set; }

        View BackIcon { get; set; }

        SfToolbarItem SelectedItem { get; set; }

        List<SfToolbarItem> SelectedToolbarItem { get; set; }

        bool EnableLiquidGlassEffect { get; }

        double CornerRadius { get; }

        bool IsRTL { get; }

        void InvokeTappedEvent(SfToolbarItem toolbarItem, SfToolbarItem previousToolbarItem);

        bool CanRaiseTapCommand();

        void TriggerTapCommand(ToolbarTappedEventArgs tappedEventArgs);

        void TriggerSelectionChangedCommand(ToolbarSelectionChangedEventArgs toolbarSelectionChangedEventArgs);

        /// <summary>
        /// New items first, then the old ones.
        /// </summary>
        void InvokeSelectionChangedEvent(List<SfToolbarItem> newToolbarItems, List<SfToolbarItem> oldToolbarItems);

        void InvokeTouchEvent(SfToolbarItem toolbarItem, ToolbarItemPointerActions pointerAction);

        void InvokeLongPressEvent(SfToolbarItem toolbarItem);

        bool CanRaiseTouchCommand();

        bool CanRaiseLongPressCommand();

        void TriggerTouchCommand(ToolbarItemTouchInteractionEventArgs touchedEventArgs);

        void TriggerLongPressCommand(ToolbarItemLongPressedEventArgs longPressedEventArgs);

        bool CanRaiseSelectionChangedCommand();

        void OverlayButtonOnEnterClick();

        SfToolbarItem GetPreviousSelectedItem();

        void UpdatePreviousSelectedItem(SfToolbarItem previousSelectedItem);
    }

    /// <summary>
    /// The main toolbar's part: building its layout for the overflow mode, the overlay toolbar, the overflow items and
    /// the overflow buttons.
    /// </summary>
    internal interface IToolbar
    {
        /// <summary>
        /// Items that did not fit, in MoreButton and Extended modes.
        /// </summary>
        List<BaseToolbarItem>? MoreItems { get; }

        /// <summary>
        /// Whether the Extended button shows; null outside Extended mode.
        /// </summary>
        bool? IsExtendedIconVisible { get; }

        void InitializeToolbarLayout();

        void ShowOverlayToolbar(ToolbarTappedEventArgs tappedEventArgs);

        /// <summary>
        /// Redraws the item's entry in the more drop-down with its current selection.
        /// </summary>
        void UpdateMoreItemView(MoreItemView? moreItemView, SfToolbarItem toolbarItem);

        void MoreButtonOnEnterClick();

        void BackwardButtonOnEnterClick();

        void ForwardButtonOnEnterClick();

        void ExtendedButtonOnEnterClick();
    }
}
