// Stands in for Syncfusion.Maui.Core.Internals' keyboard input (KeyEventArgs, KeyboardKey).
namespace Syncfusion.Maui.Core.Internals
{
    public enum KeyboardKey
    {
        None,
        Enter,
        Escape,
        Tab,
        Plus,
        Minus,
        PageUp,
        PageDown,
        Home,
        End,
        Up,
        Down,
        Delete,
        Ctrl,
        Shift,
        Command,
        C,
        Y,
        Z,
    }

    /// <summary>
    /// A key going down or up in a focused view, with the modifiers held; a listener that acts on it marks it
    /// handled.
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(KeyboardKey key)
        {
            this.Key = key;
        }

        public KeyboardKey Key { get; }

        public bool IsCtrlKeyPressed { get; init; }

        public bool IsShiftKeyPressed { get; init; }

        public bool Handled { get; set; }
    }
}
