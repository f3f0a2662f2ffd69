// Stands in for Syncfusion.Pdf.Graphics.PdfFont, PdfStandardFont and PdfFontFamily: the standard PDF fonts, measured
// with their Adobe font metrics (served by PdfPig) and written unembedded in WinAnsi encoding.
using Syncfusion.Drawing;
using UglyToad.PdfPig.Fonts;
using UglyToad.PdfPig.Fonts.AdobeFontMetrics;
using UglyToad.PdfPig.Fonts.Encodings;
using UglyToad.PdfPig.Fonts.Standard14Fonts;

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontFamily
    {
        Helvetica,
        Courier,
        TimesRoman,
        Symbol,
    }

    public abstract class PdfFont
    {
        internal PdfFont(float size)
        {
            this.Size = size;
        }

        public float Size { get; }

        internal abstract string BaseFont { get; }

        internal abstract AdobeFontMetrics Metrics { get; }

        /// <summary>
        /// Symbolic fonts use their own built-in encoding, the others WinAnsi.
        /// </summary>
        internal abstract bool IsSymbolic { get; }

        internal float Ascent => (float)(this.Metrics.Ascender * this.Size / 1000d);

        internal float LineHeight => (float)((this.Metrics.Ascender - this.Metrics.Descender) * this.Size / 1000d);

        /// <summary>
        /// The width of the widest line and the height of all lines of the text.
        /// </summary>
        public SizeF MeasureString(string text)
        {
            string[] lines = (text ?? string.Empty).Split('\n');
            float width = lines.Max(line => this.GetWidth(line));
            return new SizeF(width, lines.Length * this.LineHeight);
        }

        internal float GetWidth(string text)
        {
            double units = 0;
            foreach (char character in text.TrimEnd('\r'))
            {
                units += (this.GetMetric(character) ?? this.GetMetric('?'))?.Width.X ?? 0d;
            }

            return (float)(units * this.Size / 1000d);
        }

        /// <summary>
        /// The character codes of the text in the font's encoding; a character the font lacks becomes '?'.
        /// </summary>
        internal byte[] Encode(string text)
        {
            var codes = new List<byte>();
            foreach (char character in text.TrimEnd('\r'))
            {
                var metric = this.GetMetric(character);
                int code = metric == null ? -1 : this.IsSymbolic ? metric.CharacterCode : WinAnsiEncoding.Instance.NameToCodeMap.GetValueOrDefault(metric.Name, -1);
                codes.Add(code is > 0 and < 256 ? (byte)code : (byte)'?');
            }

            return codes.ToArray();
        }

        private AdobeFontMetricsIndividualCharacterMetric? GetMetric(char character)
        {
            string name = GlyphList.AdobeGlyphList.UnicodeCodePointToName(character);
            return this.Metrics.CharacterMetrics.TryGetValue(name, out var metric) ? metric : null;
        }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size)
            : base(size)
        {
            this.FontFamily = fontFamily;
        }

        public PdfFontFamily FontFamily { get; }

        internal override string BaseFont => this.FontFamily switch
        {
            PdfFontFamily.Courier => "Courier",
            PdfFontFamily.TimesRoman => "Times-Roman",
            PdfFontFamily.Symbol => "Symbol",
            _ => "Helvetica",
        };

        internal override AdobeFontMetrics Metrics => Standard14.GetAdobeFontMetrics(this.FontFamily switch
        {
            PdfFontFamily.Courier => Standard14Font.Courier,
            PdfFontFamily.TimesRoman => Standard14Font.TimesRoman,
            PdfFontFamily.Symbol => Standard14Font.Symbol,
            _ => Standard14Font.Helvetica,
        });

        internal override bool IsSymbolic => this.FontFamily == PdfFontFamily.Symbol;
    }
}
