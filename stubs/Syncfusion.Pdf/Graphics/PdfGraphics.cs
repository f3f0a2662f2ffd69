// Stands in for Syncfusion.Pdf.Graphics.PdfGraphics: drawing on a template (an annotation's or signature's appearance,
// a redaction's overlay) with the origin at its top left. The drawing is kept and written as PDF content when the
// document is saved.
using Syncfusion.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        private readonly List<Action<PdfContentBuilder, float>> m_operations = new List<Action<PdfContentBuilder, float>>();

        internal PdfGraphics()
        {
        }

        internal bool IsEmpty => this.m_operations.Count == 0;

        /// <summary>
        /// Draws the text with the top of its first line at the point; "\n" starts a new line.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            this.m_operations.Add((builder, height) =>
            {
                builder.SaveState();
                SetTextColor(builder, brush);
                string[] lines = s.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    builder.ShowText(font, point.X, height - point.Y - font.Ascent - (i * font.LineHeight), lines[i]);
                }

                builder.RestoreState();
            });
        }

        /// <summary>
        /// Draws the text in the rectangle, from its top, left aligned.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle)
        {
            this.DrawString(s, font, brush, layoutRectangle, null!);
        }

        /// <summary>
        /// Draws the text in the rectangle, from its top, each line aligned as the format says; what leaves the
        /// rectangle is clipped.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, RectangleF layoutRectangle, PdfStringFormat format)
        {
            this.m_operations.Add((builder, height) =>
            {
                builder.SaveState();
                builder.Clip(layoutRectangle.X, height - layoutRectangle.Bottom, layoutRectangle.Width, layoutRectangle.Height);
                SetTextColor(builder, brush);
                string[] lines = s.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    float free = layoutRectangle.Width - font.GetWidth(lines[i]);
                    float x = layoutRectangle.X + (format?.Alignment switch
                    {
                        PdfTextAlignment.Center => free / 2,
                        PdfTextAlignment.Right => free,
                        _ => 0f,
                    });
                    builder.ShowText(font, x, height - layoutRectangle.Y - font.Ascent - (i * font.LineHeight), lines[i]);
                }

                builder.RestoreState();
            });
        }

        public void DrawImage(PdfBitmap image, float x, float y, float width, float height)
        {
            this.m_operations.Add((builder, canvasHeight) => builder.DrawImage(image, x, canvasHeight - y - height, width, height));
        }

        public void DrawImage(PdfBitmap image, RectangleF rectangle)
        {
            this.DrawImage(image, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
        {
            this.m_operations.Add((builder, height) =>
            {
                builder.SaveState();
                builder.SetStrokeColor(pen.Color);
                if (pen.Color.A < 255)
                {
                    builder.SetOpacity(pen.Color.A / 255d);
                }

                builder.SetLineWidth(pen.Width);
                builder.SetRoundEnds();
                builder.MoveTo(x1, height - y1);
                builder.LineTo(x2, height - y2);
                builder.Paint(stroke: true, fill: false);
                builder.RestoreState();
            });
        }

        /// <summary>
        /// Writes the drawing into the builder for a canvas of the given height (PDF's y axis points up).
        /// </summary>
        internal void WriteTo(PdfContentBuilder builder, float height)
        {
            foreach (var operation in this.m_operations)
            {
                operation(builder, height);
            }
        }

        private static void SetTextColor(PdfContentBuilder builder, PdfBrush brush)
        {
            builder.SetFillColor(brush.FillColor);
            if (brush.FillColor.A < 255)
            {
                builder.SetOpacity(brush.FillColor.A / 255d);
            }
        }
    }
}
