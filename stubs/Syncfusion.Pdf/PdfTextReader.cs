// Part of the Syncfusion.Pdf stand-in, no Syncfusion type of its own: makes the lines, words and glyphs of a page from
// the letters PdfPig reads, each over its advance and its font's full height (PdfPig's loose box), so that the
// glyphs of a line leave no gap between them. Words come from PdfPig's nearest neighbour word extractor; words whose baselines run the
// same way on the shown page and overlap across it form a line.
using Syncfusion.Drawing;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;

namespace Syncfusion.Pdf
{
    internal static class PdfTextReader
    {
        internal static List<TextLine> ReadLines(Page page, PdfPageBase geometry)
        {
            var lines = new List<Line>();
            foreach (Word word in NearestNeighbourWordExtractor.Instance.GetWords(page.Letters))
            {
                var glyphs = new List<TextGlyph>();
                foreach (Letter letter in word.Letters)
                {
                    RectangleF bounds = geometry.FromShownSpace(letter.GlyphRectangleLoose);
                    glyphs.AddRange(letter.Value.Select(character => new TextGlyph(character, bounds)));
                }

                if (string.IsNullOrWhiteSpace(string.Concat(glyphs.Select(glyph => glyph.Text))))
                {
                    continue;
                }

                var textWord = new TextWord(glyphs);
                int direction = GetDirection(word.Letters[0]);
                (float along, float top, float bottom) = InReadingFrame(textWord.Bounds, direction);
                Line? line = lines.FirstOrDefault(candidate => candidate.Direction == direction
                    && Math.Min(candidate.Bottom, bottom) - Math.Max(candidate.Top, top) >= Math.Min(candidate.Bottom - candidate.Top, bottom - top) / 2);
                if (line == null)
                {
                    line = new Line { Direction = direction, Top = top, Bottom = bottom };
                    lines.Add(line);
                }

                line.Top = Math.Min(line.Top, top);
                line.Bottom = Math.Max(line.Bottom, bottom);
                line.Words.Add((along, textWord));
            }

            return lines.OrderBy(line => line.Direction).ThenBy(line => line.Top)
                .Select(line => new TextLine(Spaced(line.Words.OrderBy(word => word.Along).Select(word => word.Word).ToList(), line.Direction)))
                .ToList();
        }

        /// <summary>
        /// The words with a word of one space between each two, over the gap between them, as a line's words are
        /// given (the viewer joins the words of a selection with no separator).
        /// </summary>
        private static List<TextWord> Spaced(List<TextWord> words, int direction)
        {
            var spaced = new List<TextWord>();
            foreach (TextWord word in words)
            {
                if (spaced.Count > 0)
                {
                    RectangleF before = spaced[^1].Bounds, after = word.Bounds;
                    RectangleF gap = direction switch
                    {
                        1 => new RectangleF(before.X, before.Bottom, before.Width, Math.Max(0, after.Y - before.Bottom)),
                        2 => new RectangleF(after.Right, before.Y, Math.Max(0, before.X - after.Right), before.Height),
                        3 => new RectangleF(before.X, after.Bottom, before.Width, Math.Max(0, before.Y - after.Bottom)),
                        _ => new RectangleF(before.Right, before.Y, Math.Max(0, after.X - before.Right), before.Height),
                    };
                    spaced.Add(new TextWord(new List<TextGlyph> { new TextGlyph(' ', gap) }));
                }

                spaced.Add(word);
            }

            return spaced;
        }

        /// <summary>
        /// The way the letter's baseline runs on the shown page, in quarter turns clockwise from left to right.
        /// </summary>
        private static int GetDirection(Letter letter)
        {
            // PdfPig gives letters on the page as shown, with the y axis pointing up.
            double dx = letter.EndBaseLine.X - letter.StartBaseLine.X, dy = letter.StartBaseLine.Y - letter.EndBaseLine.Y;
            return Math.Abs(dx) >= Math.Abs(dy) ? (dx >= 0 ? 0 : 2) : (dy >= 0 ? 1 : 3);
        }

        /// <summary>
        /// Where the word starts along its line, and the span it covers across the line (lines follow each other in
        /// increasing order of that span).
        /// </summary>
        private static (float Along, float Top, float Bottom) InReadingFrame(RectangleF bounds, int direction)
        {
            return direction switch
            {
                1 => (bounds.Y, -bounds.Right, -bounds.X),
                2 => (-bounds.Right, -bounds.Bottom, -bounds.Y),
                3 => (-bounds.Bottom, bounds.X, bounds.Right),
                _ => (bounds.X, bounds.Y, bounds.Bottom),
            };
        }

        private sealed class Line
        {
            internal int Direction;

            internal float Top;

            internal float Bottom;

            internal readonly List<(float Along, TextWord Word)> Words = new List<(float Along, TextWord Word)>();
        }
    }
}
