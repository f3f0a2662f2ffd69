// Stands in for Syncfusion.Pdf.PdfPageBase: a page of a loaded document, its size (crop box, unrotated), its rotation
// and its text, read by PdfPig. It also converts between PDF user space (origin bottom left) and the viewer's page
// coordinates (points from the top left of the unrotated page, or of the page as shown when rotated).
using Syncfusion.Drawing;
using Syncfusion.Pdf.Parsing;
using UglyToad.PdfPig.Core;

namespace Syncfusion.Pdf
{
    public abstract class PdfPageBase
    {
        private List<TextLine>? m_lines;

        internal PdfPageBase(PdfLoadedDocument document, int index)
        {
            this.Document = document;
            this.Index = index;
            lock (document.SyncRoot)
            {
                this.Source = document.Reader.GetPage(index + 1);
            }

            this.CropBox = this.Source.CropBox.Bounds;
            this.Rotation = (PdfPageRotateAngle)(((this.Source.Rotation.Value / 90) % 4 + 4) % 4);
            this.Size = new SizeF((float)this.CropBox.Width, (float)this.CropBox.Height);
        }

        public SizeF Size { get; }

        public PdfPageRotateAngle Rotation { get; }

        internal PdfLoadedDocument Document { get; }

        internal int Index { get; }

        internal PdfRectangle CropBox { get; }

        /// <summary>
        /// The page as PdfPig read it.
        /// </summary>
        internal UglyToad.PdfPig.Content.Page Source { get; }

        /// <summary>
        /// The page's text in reading order, as lines of words of glyphs, and as a string of lines.
        /// </summary>
        public string ExtractText(out TextLineCollection textLineCollection)
        {
            // Each call hands out its own lists: the viewer trims and clears them.
            var lines = this.GetLines().Select(line => new TextLine(new List<TextWord>(line.WordCollection))).ToList();
            textLineCollection = new TextLineCollection(lines);
            return string.Join(Environment.NewLine, lines.Select(line => line.Text));
        }

        internal List<TextLine> GetLines()
        {
            lock (this.Document.SyncRoot)
            {
                return this.m_lines ??= PdfTextReader.ReadLines(this.Source, this);
            }
        }

        /// <summary>
        /// A rectangle of user space in points from the top left of the unrotated page.
        /// </summary>
        internal RectangleF FromUserSpace(double left, double bottom, double right, double top)
        {
            return new RectangleF((float)(Math.Min(left, right) - this.CropBox.Left), (float)(this.CropBox.Top - Math.Max(top, bottom)), (float)Math.Abs(right - left), (float)Math.Abs(top - bottom));
        }

        /// <summary>
        /// The user space rectangle (left, bottom, right, top) of a rectangle given from the top left of the unrotated page.
        /// </summary>
        internal double[] ToUserSpace(RectangleF bounds)
        {
            return new double[] { this.CropBox.Left + bounds.X, this.CropBox.Top - bounds.Bottom, this.CropBox.Left + bounds.Right, this.CropBox.Top - bounds.Y };
        }

        /// <summary>
        /// A point of user space in points from the top left of the page as it is shown.
        /// </summary>
        internal PointF ToShownPage(double x, double y)
        {
            double left = x - this.CropBox.Left, top = this.CropBox.Top - y, width = this.CropBox.Width, height = this.CropBox.Height;
            return this.Rotation switch
            {
                PdfPageRotateAngle.RotateAngle90 => new PointF((float)(height - top), (float)left),
                PdfPageRotateAngle.RotateAngle180 => new PointF((float)(width - left), (float)(height - top)),
                PdfPageRotateAngle.RotateAngle270 => new PointF((float)top, (float)(width - left)),
                _ => new PointF((float)left, (float)top),
            };
        }

        /// <summary>
        /// The bounds of a rectangle as PdfPig gives letters, turned with them and on the page as shown with its origin
        /// at the bottom left, in points from the top left of the page as shown.
        /// </summary>
        internal RectangleF FromShownSpace(PdfRectangle rectangle)
        {
            double shownHeight = (int)this.Rotation % 2 == 1 ? this.CropBox.Width : this.CropBox.Height;
            PdfPoint[] corners = { rectangle.TopLeft, rectangle.TopRight, rectangle.BottomLeft, rectangle.BottomRight };
            double left = corners.Min(corner => corner.X), right = corners.Max(corner => corner.X);
            double bottom = corners.Min(corner => corner.Y), top = corners.Max(corner => corner.Y);
            return new RectangleF((float)left, (float)(shownHeight - top), (float)(right - left), (float)(top - bottom));
        }
    }
}
