// Part of the Syncfusion.Pdf stand-in, no Syncfusion type of its own: writes PDF content operators (paths, text in the
// standard fonts, images, transparency) in PDF user space (origin bottom left) and makes them a form XObject of a
// PDFsharp document, for annotation appearances, flattening and the drawing of PdfGraphics.
using System.Globalization;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using Syncfusion.Pdf.Graphics;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using PdfFont = Syncfusion.Pdf.Graphics.PdfFont;

namespace Syncfusion.Pdf
{
    internal sealed class PdfContentBuilder
    {
        // 4/3 * (sqrt(2) - 1): the control point distance of a quarter circle drawn as a Bezier curve.
        private const double Kappa = 0.5522847498;

        private readonly StringBuilder m_content = new StringBuilder();

        private readonly Dictionary<string, PdfFont> m_fonts = new Dictionary<string, PdfFont>();

        private readonly List<PdfBitmap> m_images = new List<PdfBitmap>();

        private readonly List<(double Alpha, bool Multiply)> m_states = new List<(double Alpha, bool Multiply)>();

        internal bool IsEmpty => this.m_content.Length == 0;

        internal static string Number(double value)
        {
            return Math.Round(value, 4).ToString("0.####", CultureInfo.InvariantCulture);
        }

        internal PdfContentBuilder Append(string operators)
        {
            this.m_content.Append(operators).Append('\n');
            return this;
        }

        internal void SaveState() => this.Append("q");

        internal void RestoreState() => this.Append("Q");

        internal void Transform(double a, double b, double c, double d, double e, double f)
        {
            this.Append($"{Number(a)} {Number(b)} {Number(c)} {Number(d)} {Number(e)} {Number(f)} cm");
        }

        internal void SetStrokeColor(PdfColor color) => this.Append($"{Channels(color)} RG");

        internal void SetFillColor(PdfColor color) => this.Append($"{Channels(color)} rg");

        internal void SetLineWidth(double width) => this.Append($"{Number(width)} w");

        internal void SetRoundEnds() => this.Append("1 J 1 j");

        /// <summary>
        /// Sets the stroke and fill alpha; a multiplied blend lets text under a highlight show through.
        /// </summary>
        internal void SetOpacity(double alpha, bool multiply = false)
        {
            this.m_states.Add((Math.Clamp(alpha, 0d, 1d), multiply));
            this.Append($"/GS{this.m_states.Count} gs");
        }

        internal void MoveTo(double x, double y) => this.Append($"{Number(x)} {Number(y)} m");

        internal void LineTo(double x, double y) => this.Append($"{Number(x)} {Number(y)} l");

        internal void Rectangle(double x, double y, double width, double height)
        {
            this.Append($"{Number(x)} {Number(y)} {Number(width)} {Number(height)} re");
        }

        internal void Ellipse(double x, double y, double width, double height)
        {
            double rx = width / 2, ry = height / 2, cx = x + rx, cy = y + ry, kx = rx * Kappa, ky = ry * Kappa;
            this.MoveTo(cx + rx, cy);
            this.Curve(cx + rx, cy + ky, cx + kx, cy + ry, cx, cy + ry);
            this.Curve(cx - kx, cy + ry, cx - rx, cy + ky, cx - rx, cy);
            this.Curve(cx - rx, cy - ky, cx - kx, cy - ry, cx, cy - ry);
            this.Curve(cx + kx, cy - ry, cx + rx, cy - ky, cx + rx, cy);
            this.Append("h");
        }

        internal void Polyline(IReadOnlyList<(double X, double Y)> points, bool close)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (i == 0)
                {
                    this.MoveTo(points[i].X, points[i].Y);
                }
                else
                {
                    this.LineTo(points[i].X, points[i].Y);
                }
            }

            if (close && points.Count > 0)
            {
                this.Append("h");
            }
        }

        /// <summary>
        /// Paints the current path: a stroke, a fill, or both.
        /// </summary>
        internal void Paint(bool stroke, bool fill)
        {
            this.Append(stroke && fill ? "B" : fill ? "f" : stroke ? "S" : "n");
        }

        internal void Clip(double x, double y, double width, double height)
        {
            this.Rectangle(x, y, width, height);
            this.Append("W n");
        }

        /// <summary>
        /// Shows one line of text with its baseline starting at (x, baseline).
        /// </summary>
        internal void ShowText(PdfFont font, double x, double baseline, string text)
        {
            string name = "/F" + font.BaseFont.Replace("-", string.Empty);
            this.m_fonts[name] = font;
            this.Append($"BT {name} {Number(font.Size)} Tf {Number(x)} {Number(baseline)} Td <{Convert.ToHexString(font.Encode(text))}> Tj ET");
        }

        /// <summary>
        /// Paints the image into the rectangle whose lower left corner is (x, y).
        /// </summary>
        internal void DrawImage(PdfBitmap bitmap, double x, double y, double width, double height)
        {
            this.m_images.Add(bitmap);
            this.SaveState();
            this.Transform(width, 0, 0, height, x, y);
            this.Append($"/Im{this.m_images.Count} Do");
            this.RestoreState();
        }

        internal byte[] GetBytes() => Encoding.Latin1.GetBytes(this.m_content.ToString());

        /// <summary>
        /// Adds the content to the document as a form XObject with the given bounding box, and with a matrix when the
        /// content must be turned (rotated pages). The resources it uses (fonts, images, transparency) go with it.
        /// </summary>
        internal PdfDictionary CreateForm(PdfDocument document, double left, double bottom, double right, double top, double[]? matrix = null)
        {
            var form = new PdfDictionary(document);
            form.Elements.SetName("/Type", "/XObject");
            form.Elements.SetName("/Subtype", "/Form");
            form.Elements["/BBox"] = NumberArray(document, left, bottom, right, top);
            if (matrix != null)
            {
                form.Elements["/Matrix"] = NumberArray(document, matrix);
            }

            form.Elements["/Resources"] = this.CreateResources(document);
            form.CreateStream(this.GetBytes());
            document.Internals.AddObject(form);
            return form;
        }

        internal PdfDictionary CreateResources(PdfDocument document)
        {
            var resources = new PdfDictionary(document);
            if (this.m_fonts.Count > 0)
            {
                var fonts = new PdfDictionary(document);
                foreach (var (name, font) in this.m_fonts)
                {
                    var dictionary = new PdfDictionary(document);
                    dictionary.Elements.SetName("/Type", "/Font");
                    dictionary.Elements.SetName("/Subtype", "/Type1");
                    dictionary.Elements.SetName("/BaseFont", "/" + font.BaseFont);
                    if (!font.IsSymbolic)
                    {
                        dictionary.Elements.SetName("/Encoding", "/WinAnsiEncoding");
                    }

                    fonts.Elements[name] = dictionary;
                }

                resources.Elements["/Font"] = fonts;
            }

            if (this.m_images.Count > 0)
            {
                var images = new PdfDictionary(document);
                for (int i = 0; i < this.m_images.Count; i++)
                {
                    var image = new PdfImage(document, this.m_images[i].CreateImage());
                    if (!image.IsIndirect)
                    {
                        document.Internals.AddObject(image);
                    }

                    images.Elements["/Im" + (i + 1)] = image.Reference;
                }

                resources.Elements["/XObject"] = images;
            }

            if (this.m_states.Count > 0)
            {
                var states = new PdfDictionary(document);
                for (int i = 0; i < this.m_states.Count; i++)
                {
                    var state = new PdfDictionary(document);
                    state.Elements.SetReal("/CA", this.m_states[i].Alpha);
                    state.Elements.SetReal("/ca", this.m_states[i].Alpha);
                    if (this.m_states[i].Multiply)
                    {
                        state.Elements.SetName("/BM", "/Multiply");
                    }

                    states.Elements["/GS" + (i + 1)] = state;
                }

                resources.Elements["/ExtGState"] = states;
            }

            return resources;
        }

        internal static PdfArray NumberArray(PdfDocument document, params double[] values)
        {
            var array = new PdfArray(document);
            foreach (double value in values)
            {
                array.Elements.Add(new PdfReal(Math.Round(value, 4)));
            }

            return array;
        }

        private void Curve(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            this.Append($"{Number(x1)} {Number(y1)} {Number(x2)} {Number(y2)} {Number(x3)} {Number(y3)} c");
        }

        private static string Channels(PdfColor color)
        {
            return $"{Number(color.R / 255d)} {Number(color.G / 255d)} {Number(color.B / 255d)}";
        }
    }
}
