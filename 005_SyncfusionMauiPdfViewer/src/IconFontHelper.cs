using System.Collections.Generic;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Gives the glyph of the viewer's icon font for an icon's symbolic name.
    /// </summary>
    internal static class IconFontHelper
    {
        private static readonly Dictionary<string, string> Symbols = new Dictionary<string, string>
        {
            { "IcClominimize", ToolbarMaterialFontName.Close },
            { "IcSearch", ToolbarMaterialFontName.Search },
            { "IcPreviousArrow", ToolbarMaterialFontName.LeftArrow },
            { "IcNextArrow", ToolbarMaterialFontName.RightArrow },
        };

        /// <summary>
        /// Gets the glyph of the named icon, or an empty text for a name the font does not have.
        /// </summary>
        internal static string ResolveMauiIconSymbol(string name)
        {
            return Symbols.TryGetValue(name, out string? glyph) ? glyph : string.Empty;
        }
    }
}
