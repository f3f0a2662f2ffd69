/*
 * Event data for the toolbar: the tapped item and the one tapped before it, the items added to and
 * removed from the selection, an item with the pointer action on it, and a long-pressed item.
 * Setters are internal, so only this assembly fills them in and handlers only read them.
 */
using System.ComponentModel;

namespace Syncfusion.Maui.Toolbar
{
    public class ToolbarTappedEventArgs : EventArgs
    {
        public SfToolbarItem? NewToolbarItem { get; internal set; }

        public SfToolbarItem? PreviousToolbarItem { get; internal set; }
    }

    public class ToolbarSelectionChangedEventArgs : EventArgs
    {
        public IList<SfToolbarItem>? NewToolbarItems { get; internal set; }

        public IList<SfToolbarItem>? OldToolbarItems { get; internal set; }
    }

    public class ToolbarItemTouchInteractionEventArgs : EventArgs
    {
        public SfToolbarItem? ToolbarItem { get; internal set; }

        public ToolbarItemPointerActions PointerActions { get; internal set; }
    }

    public class ToolbarItemLongPressedEventArgs : EventArgs
    {
        public SfToolbarItem? ToolbarItem { get; internal set; }
    }

    /// <summary>
    /// A toolbar property changed; <see cref="OldValue"/> is its previous value where the toolbar passes it on.
    /// </summary>
    internal class ToolbarPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ToolbarPropertyChangedEventArgs(string? propertyName) : base(propertyName)
        {
        }

        /// <summary>
        /// Stays null unless whoever raises the event sets it after construction.
        /// </summary>
        public object? OldValue { get; set; }
    }
}
