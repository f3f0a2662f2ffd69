// Stands in for Syncfusion.Pdf.Graphics.PdfColor: an ARGB colour of a PDF object. Its alpha of 0 means "no colour":
// such a colour is not painted and not written.
namespace Syncfusion.Pdf.Graphics
{
    public struct PdfColor
    {
        /// <summary>
        /// An opaque colour from channels in the range 0 to 1, as MAUI colours give them.
        /// </summary>
        public PdfColor(float red, float green, float blue)
            : this(255, ToByte(red), ToByte(green), ToByte(blue))
        {
        }

        public PdfColor(byte alpha, byte red, byte green, byte blue)
        {
            this.A = alpha;
            this.R = red;
            this.G = green;
            this.B = blue;
        }

        public PdfColor(Syncfusion.Drawing.Color color)
            : this(color.A, color.R, color.G, color.B)
        {
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        private static byte ToByte(float channel)
        {
            return (byte)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f);
        }
    }
}
