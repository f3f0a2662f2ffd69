// Stands in for Syncfusion.Maui.Core's built-in icon set (SfIcon): the glyphs the controls draw.
namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Built-in icons.
    /// </summary>
    public enum SfIcon
    {
        None,
        ShortLeftArrow,
        ShortUpArrow,
        ShortRightArrow,
        ShortDownArrow,
        More,
    }
}
