using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Look and place of the tooltips of a toolbar's items.
    /// </summary>
    public class ToolbarToolTipSettings
    {
        public Brush Background { get; set; } = new SolidColorBrush(Color.FromArgb("#1C1B1F"));

        public TextStyle TextStyle { get; set; } = new TextStyle { TextColor = Color.FromArgb("#F4EFF4"), FontSize = 14 };

        public ToolbarRelativePosition ToolTipPosition { get; set; } = ToolbarRelativePosition.Auto;
    }

    /// <summary>
    /// The font and colour of a toolbar's tooltip text.
    /// </summary>
    public class ToolbarTextStyle : TextStyle
    {
    }
}
