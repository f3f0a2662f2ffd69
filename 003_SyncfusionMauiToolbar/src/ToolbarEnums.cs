namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Where an item sits in the toolbar: with the leading, centre or trailing items. Leading and Left name the start,
    /// Middle and Stretch the centre, Trailing and Right the end.
    /// </summary>
    public enum ToolbarItemAlignment
    {
        Start,
        Center,
        End,
        Leading = Start,
        Left = Start,
        Middle = Center,
        Stretch = Center,
        Trailing = End,
        Right = End,
    }

    public enum ToolbarOrientation
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// What the toolbar does with items that do not fit.
    /// </summary>
    public enum ToolbarItemOverflowMode
    {
        /// <summary>The items scroll.</summary>
        Scroll,

        /// <summary>The items scroll with backward and forward buttons.</summary>
        NavigationButtons,

        /// <summary>Items that do not fit are listed in a drop-down opened by a more button.</summary>
        MoreButton,

        /// <summary>The items wrap into further rows.</summary>
        MultiRow,

        /// <summary>Items that do not fit are shown in an extra row opened by an extended button.</summary>
        Extended,

        /// <summary>Items that do not fit are cut off.</summary>
        None,
    }

    public enum ToolbarSelectionMode
    {
        /// <summary>A tap selects the item; tapping it again keeps it selected.</summary>
        Single,

        /// <summary>A tap selects the item; tapping it again deselects it.</summary>
        SingleDeselect,

        /// <summary>Each tap toggles the item in <see cref="ToolBarBase.SelectedItems"/>.</summary>
        Multiple,
    }

    /// <summary>
    /// Side of an item on which its tooltip is shown; Auto is below a horizontal toolbar and right of a vertical one.
    /// </summary>
    public enum ToolbarRelativePosition
    {
        Auto,
        Left,
        Top,
        Right,
        Bottom,
    }

    public enum OverlayToolbarBackIconPosition
    {
        Start,
        End,
    }

    /// <summary>
    /// Pointer actions reported by <see cref="ToolBarBase.ItemTouchInteraction"/>. Numbered as the pointer actions of
    /// Syncfusion.Maui.Core.Internals, which the toolbar layout casts from.
    /// </summary>
    public enum ToolbarItemPointerActions
    {
        Pressed = 0,
        Moved = 1,
        Released = 2,
        Entered = 4,
        Exited = 5,
        Over = 6,
        PointerPressed = Pressed,
    }
}
