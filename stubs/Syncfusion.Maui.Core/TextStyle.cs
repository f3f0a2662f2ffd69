// Stands in for the TextStyle of Syncfusion.Maui.Core's graphics internals: the font and colour of a piece of text.
namespace Syncfusion.Maui.Graphics.Internals
{
    /// <summary>
    /// Font and colour of a text.
    /// </summary>
    public class TextStyle
    {
        public Color TextColor { get; set; } = Colors.Black;

        public double FontSize { get; set; } = 14;

        public string? FontFamily { get; set; }

        public FontAttributes FontAttributes { get; set; }

        public bool FontAutoScalingEnabled { get; set; } = true;
    }
}
