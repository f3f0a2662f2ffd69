// Stand-in for the Windows.Foundation structs of Microsoft.Windows.SDK.NET (Windows only): Rect and Size, in
// device-independent pixels (96 per inch), with the members the project calls.
namespace Windows.Foundation
{
    /// <summary>A rectangle: position and size.</summary>
    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    /// <summary>A width and a height.</summary>
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
