// Stands in for Syncfusion.Drawing.RectangleF: a rectangle of a PDF page in points, measured from the page's top left.
namespace Syncfusion.Drawing
{
    public struct RectangleF : IEquatable<RectangleF>
    {
        public RectangleF(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public static RectangleF Empty => default;

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Right => this.X + this.Width;

        public float Bottom => this.Y + this.Height;

        public static bool operator ==(RectangleF left, RectangleF right) => left.Equals(right);

        public static bool operator !=(RectangleF left, RectangleF right) => !left.Equals(right);

        public bool Equals(RectangleF other)
        {
            return this.X == other.X && this.Y == other.Y && this.Width == other.Width && this.Height == other.Height;
        }

        public override bool Equals(object? obj) => obj is RectangleF other && this.Equals(other);

        public override int GetHashCode() => HashCode.Combine(this.X, this.Y, this.Width, this.Height);
    }
}
