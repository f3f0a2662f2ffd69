// Stands in for Syncfusion.Pdf.Graphics.PdfBitmap: a JPEG, PNG or BMP image to draw on a PDF; PDFsharp decodes it and
// writes it as an image XObject.
using PdfSharp.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfBitmap
    {
        private readonly byte[] m_data;

        public PdfBitmap(Stream stream)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            this.m_data = copy.ToArray();
            using XImage image = this.CreateImage();
            this.Width = image.PixelWidth;
            this.Height = image.PixelHeight;
        }

        /// <summary>
        /// The width in pixels.
        /// </summary>
        public float Width { get; }

        /// <summary>
        /// The height in pixels.
        /// </summary>
        public float Height { get; }

        internal XImage CreateImage()
        {
            return XImage.FromStream(new MemoryStream(this.m_data, false));
        }
    }
}
