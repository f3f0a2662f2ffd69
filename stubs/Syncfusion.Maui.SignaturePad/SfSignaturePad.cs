// Stands in for Syncfusion.Maui.SignaturePad's SfSignaturePad: a drawing surface that collects the strokes the
// pointer draws, draws them, reports each finished stroke and renders them to a PNG image (with SkiaSharp).
using SkiaSharp;

namespace Syncfusion.Maui.SignaturePad
{
    /// <summary>
    /// Collects strokes: each is the list of its points' coordinates, x then y, in the pad's own units.
    /// </summary>
    public class SfSignaturePad : GraphicsView, IDrawable
    {
        private readonly List<List<float>> strokes = new();
        private List<float>? currentStroke;

        public SfSignaturePad()
        {
            this.Drawable = this;
            var pointer = new PointerGestureRecognizer();
            pointer.PointerPressed += (s, e) => this.StartStroke(e.GetPosition(this) ?? Point.Zero);
            pointer.PointerMoved += (s, e) => this.ContinueStroke(e.GetPosition(this) ?? Point.Zero);
            pointer.PointerReleased += (s, e) => this.EndStroke(e.GetPosition(this) ?? Point.Zero);
            this.GestureRecognizers.Add(pointer);
        }

        /// <summary>
        /// Occurs when a stroke is finished.
        /// </summary>
        public event EventHandler<EventArgs>? DrawCompleted;

        public double MinimumStrokeThickness { get; set; } = 1;

        public double MaximumStrokeThickness { get; set; } = 2;

        public Color StrokeColor { get; set; } = Colors.Black;

        private float StrokeWidth => (float)((this.MinimumStrokeThickness + this.MaximumStrokeThickness) / 2);

        public void StartStroke(Point point)
        {
            this.currentStroke = new List<float> { (float)point.X, (float)point.Y };
            this.strokes.Add(this.currentStroke);
            this.Invalidate();
        }

        public void ContinueStroke(Point point)
        {
            if (this.currentStroke != null)
            {
                this.currentStroke.Add((float)point.X);
                this.currentStroke.Add((float)point.Y);
                this.Invalidate();
            }
        }

        public void EndStroke(Point point)
        {
            if (this.currentStroke != null)
            {
                this.ContinueStroke(point);
                this.currentStroke = null;
                this.DrawCompleted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes every stroke.
        /// </summary>
        public void Clear()
        {
            this.strokes.Clear();
            this.currentStroke = null;
            this.Invalidate();
        }

        /// <summary>
        /// Gets a copy of the strokes drawn so far.
        /// </summary>
        public List<List<float>> GetSignaturePoints() => this.strokes.Select(stroke => new List<float>(stroke)).ToList();

        /// <summary>
        /// Renders the strokes to a PNG image of the pad's size (of the strokes' extent while the pad has no size);
        /// null while nothing is drawn.
        /// </summary>
        public ImageSource? ToImageSource()
        {
            if (this.strokes.Count == 0)
            {
                return null;
            }

            var margin = this.StrokeWidth;
            int width = (int)Math.Ceiling(this.Width > 0 ? this.Width : this.strokes.SelectMany(s => s.Where((_, i) => i % 2 == 0)).Max() + margin);
            int height = (int)Math.Ceiling(this.Height > 0 ? this.Height : this.strokes.SelectMany(s => s.Where((_, i) => i % 2 == 1)).Max() + margin);
            using var surface = SKSurface.Create(new SKImageInfo(Math.Max(1, width), Math.Max(1, height)));
            using var paint = new SKPaint
            {
                Color = new SKColor((byte)(this.StrokeColor.Red * 255), (byte)(this.StrokeColor.Green * 255), (byte)(this.StrokeColor.Blue * 255), (byte)(this.StrokeColor.Alpha * 255)),
                StrokeWidth = this.StrokeWidth,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                IsAntialias = true,
            };
            surface.Canvas.Clear(SKColors.Transparent);
            foreach (var stroke in this.strokes)
            {
                using var path = new SKPath();
                path.MoveTo(stroke[0], stroke[1]);
                for (int i = 2; i + 1 < stroke.Count; i += 2)
                {
                    path.LineTo(stroke[i], stroke[i + 1]);
                }

                if (stroke.Count == 2)
                {
                    path.LineTo(stroke[0], stroke[1]);
                }

                surface.Canvas.DrawPath(path, paint);
            }

            using var image = surface.Snapshot();
            var bytes = image.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        void IDrawable.Draw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.StrokeColor = this.StrokeColor;
            canvas.StrokeSize = this.StrokeWidth;
            canvas.StrokeLineCap = LineCap.Round;
            foreach (var stroke in this.strokes)
            {
                var path = new PathF(stroke[0], stroke[1]);
                for (int i = 2; i + 1 < stroke.Count; i += 2)
                {
                    path.LineTo(stroke[i], stroke[i + 1]);
                }

                canvas.DrawPath(path);
            }
        }
    }
}
