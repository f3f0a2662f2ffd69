// Stands in for Syncfusion.Drawing.SizeF: a width and height in points (a page's size, a measured string).
namespace Syncfusion.Drawing
{
    public struct SizeF
    {
        public SizeF(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }
}
