// Stands in for Syncfusion.Maui.Core.Internals' keyboard input (KeyEventArgs, KeyboardKey).
namespace Syncfusion.Maui.Core.Internals
{
    public enum KeyboardKey
    {
        None,
        Enter,
        Escape,
        Tab,
    }

    /// <summary>
    /// A key going down or up in a focused view.
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public KeyEventArgs(KeyboardKey key)
        {
            this.Key = key;
        }

        public KeyboardKey Key { get; }
    }
}
