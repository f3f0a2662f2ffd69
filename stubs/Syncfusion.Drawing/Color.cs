// Stands in for Syncfusion.Drawing.Color: an ARGB colour of four bytes, as the viewer builds it from MAUI colours.
namespace Syncfusion.Drawing
{
    public struct Color
    {
        private Color(byte a, byte r, byte g, byte b)
        {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
        }

        /// <summary>
        /// A colour with no alpha: nothing is painted with it.
        /// </summary>
        public static Color Transparent => new Color(0, 255, 255, 255);

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color(a, r, g, b);
        }
    }
}
