// Stands in for Syncfusion.Pdf's extracted text: TextLineCollection, TextLine, TextWord and the glyphs of a word, with
// their bounds in points from the top left of the page as it is shown (rotation applied).
using Syncfusion.Drawing;

namespace Syncfusion.Pdf
{
    public class TextLineCollection
    {
        internal TextLineCollection(List<TextLine> lines)
        {
            this.TextLine = lines;
        }

        public List<TextLine> TextLine { get; }
    }

    public class TextLine
    {
        internal TextLine(List<TextWord> words)
        {
            this.WordCollection = words;
            this.Text = string.Concat(words.Select(word => word.Text));
            this.Bounds = TextWord.Union(words.Select(word => word.Bounds));
        }

        public string Text { get; }

        public RectangleF Bounds { get; set; }

        public List<TextWord> WordCollection { get; }
    }

    public class TextWord
    {
        internal TextWord(List<TextGlyph> glyphs)
        {
            this.Glyphs = glyphs;
            this.Text = string.Concat(glyphs.Select(glyph => glyph.Text));
            this.Bounds = Union(glyphs.Select(glyph => glyph.Bounds));
        }

        public string Text { get; }

        public RectangleF Bounds { get; }

        /// <summary>
        /// One glyph per character of <see cref="Text"/>.
        /// </summary>
        public List<TextGlyph> Glyphs { get; }

        internal static RectangleF Union(IEnumerable<RectangleF> rectangles)
        {
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (RectangleF rectangle in rectangles)
            {
                left = Math.Min(left, rectangle.X);
                top = Math.Min(top, rectangle.Y);
                right = Math.Max(right, rectangle.Right);
                bottom = Math.Max(bottom, rectangle.Bottom);
            }

            return left > right ? RectangleF.Empty : new RectangleF(left, top, right - left, bottom - top);
        }
    }

    public class TextGlyph
    {
        internal TextGlyph(char text, RectangleF bounds)
        {
            this.Text = text;
            this.Bounds = bounds;
        }

        public char Text { get; }

        public RectangleF Bounds { get; }
    }
}
