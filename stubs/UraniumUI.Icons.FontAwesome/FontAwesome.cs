// Stand-in for UraniumUI.Icons.FontAwesome: the "FASolid" font alias and the Solid glyphs the app names
// (Font Awesome's code points).
namespace UraniumUI
{
    public static class FontAwesomeFontCollectionExtensions
    {
        public static IFontCollection AddFontAwesomeIconFonts(this IFontCollection fonts)
            => fonts.AddFont("FontAwesome-Solid.otf", "FASolid");
    }
}

namespace UraniumUI.Icons.FontAwesome
{
    public static class Solid
    {
        public const string FileCode = "\uf1c9";
        public const string PaperPlane = "\uf1d8";
    }
}
