// Stands in for Syncfusion.Maui.Core.Annotations' InteractiveGraphicsView: a view an annotation container places,
// selects, moves and resizes, which draws its own content and, while selected, a selection border.
namespace Syncfusion.Maui.Core.Annotations
{
    /// <summary>
    /// A drawn view with a stroke, fill and opacity that an <see cref="AnnotationContainer"/> can select.
    /// </summary>
    public class InteractiveGraphicsView : SfView
    {
        private readonly float strokeThickness;
        private readonly float opacity;
        private readonly Color strokeColor;
        private readonly Color fillColor;

        public InteractiveGraphicsView()
            : this(1f, 1f, Colors.Black, Colors.Transparent)
        {
        }

        public InteractiveGraphicsView(float strokeThickness, float opacity, Color strokeColor, Color fillColor)
        {
            this.strokeThickness = strokeThickness;
            this.opacity = opacity;
            this.strokeColor = strokeColor;
            this.fillColor = fillColor;
            this.DrawingOrder = DrawingOrder.BelowContentAndOnTop;
        }

        /// <summary>
        /// Gets whether the container has selected this view.
        /// </summary>
        public bool IsSelected { get; internal set; }

        internal virtual float StrokeThickness => this.strokeThickness;

        internal virtual Color StrokeColor => this.strokeColor;

        internal virtual Color FillColor => this.fillColor;

        /// <summary>
        /// Gets the opacity the content is drawn with (the view's own opacity is left to MAUI).
        /// </summary>
        internal new virtual float Opacity => this.opacity;

        /// <summary>
        /// Gets the zoom the view was drawn at; strokes are divided by it so they keep their width on screen.
        /// </summary>
        internal virtual float OriginalScale => 1f;

        internal virtual int OriginalZIndex => 0;

        internal virtual Color SelectorColor => Colors.DodgerBlue;

        /// <summary>
        /// Gets the page size multiplier the view's coordinates are scaled by.
        /// </summary>
        internal virtual float PageMultiplier => 1f;

        /// <summary>
        /// Gets the margin kept between the content and the selection border.
        /// </summary>
        internal virtual float SelectionMargin => 10f;

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.IsSelected)
            {
                this.DrawSelectionBorder(canvas);
            }
        }

        /// <summary>
        /// Draws a dashed border in the selector colour around the view's bounds.
        /// </summary>
        protected virtual void DrawSelectionBorder(ICanvas canvas)
        {
            canvas.SaveState();
            canvas.StrokeColor = this.SelectorColor;
            canvas.StrokeSize = 1;
            canvas.StrokeDashPattern = new float[] { 3, 3 };
            canvas.DrawRectangle(0.5f, 0.5f, (float)Math.Max(0, this.Width - 1), (float)Math.Max(0, this.Height - 1));
            canvas.RestoreState();
        }

        /// <summary>
        /// Sets the stroke, fill and opacity of the canvas from the view's values.
        /// </summary>
        internal void ApplyStyle(ICanvas canvas)
        {
            canvas.StrokeColor = this.StrokeColor;
            canvas.FillColor = this.FillColor;
            canvas.Alpha = this.Opacity;
            canvas.StrokeSize = this.StrokeThickness / Math.Max(this.OriginalScale, 0.0001f);
            canvas.StrokeLineCap = LineCap.Round;
            canvas.StrokeLineJoin = LineJoin.Round;
        }
    }

    /// <summary>
    /// A view that draws ink strokes; each stroke is a list of x, y pairs in the container's coordinates.
    /// </summary>
    public class InkDrawableView : InteractiveGraphicsView
    {
        private List<List<float>> pointsCollection = new();

        public InkDrawableView(float strokeThickness, float opacity, Color strokeColor)
            : base(strokeThickness, opacity, strokeColor, Colors.Transparent)
        {
        }

        /// <summary>
        /// Gets or sets the bounds the view was first placed at.
        /// </summary>
        public Rect InitialBounds { get; set; }

        /// <summary>
        /// Gets or sets whether the ink is a handwritten signature.
        /// </summary>
        public bool IsSignature { get; set; }

        /// <summary>
        /// Gets the strokes the view draws.
        /// </summary>
        internal List<List<float>> PointsCollection => this.pointsCollection;

        public void SetPointsCollection(List<List<float>> points)
        {
            this.pointsCollection = points;
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.SaveState();
            this.ApplyStyle(canvas);
            foreach (var stroke in this.pointsCollection)
            {
                var path = new PathF();
                for (int i = 0; i + 1 < stroke.Count; i += 2)
                {
                    var point = new PointF(stroke[i] - (float)this.X, stroke[i + 1] - (float)this.Y);
                    if (i == 0)
                    {
                        path.MoveTo(point);
                    }
                    else
                    {
                        path.LineTo(point);
                    }
                }

                canvas.DrawPath(path);
            }

            canvas.RestoreState();
            base.OnDraw(canvas, dirtyRect);
        }
    }

    /// <summary>
    /// A view that draws a square, circle, line, arrow, polyline or polygon over its bounds.
    /// </summary>
    public class ShapeDrawableView : InteractiveGraphicsView
    {
        public ShapeDrawableView(ShapeType shapeType, float strokeThickness, float opacity, Color strokeColor, Color fillColor)
            : base(strokeThickness, opacity, strokeColor, fillColor)
        {
            this.ShapeType = shapeType;
        }

        public ShapeType ShapeType { get; }

        public BorderStyle BorderStyle { get; set; }

        /// <summary>
        /// Gets or sets the start and end of a line or arrow (x1, y1, x2, y2) in the container's coordinates.
        /// </summary>
        public float[] LinePoints { get; set; } = new float[4];

        /// <summary>
        /// Gets or sets the vertices of a polyline or polygon in the container's coordinates.
        /// </summary>
        public List<PointF>? PolylinePoints { get; set; }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.SaveState();
            this.ApplyStyle(canvas);
            if (this.BorderStyle == BorderStyle.Cloudy)
            {
                canvas.StrokeDashPattern = new float[] { 2, 2 };
            }

            float inset = this.StrokeThickness / 2 + this.SelectionMargin;
            var box = new RectF(inset, inset, (float)Math.Max(0, this.Width - 2 * inset), (float)Math.Max(0, this.Height - 2 * inset));
            switch (this.ShapeType)
            {
                case ShapeType.Square:
                    canvas.FillRectangle(box);
                    canvas.DrawRectangle(box);
                    break;
                case ShapeType.Circle:
                    canvas.FillEllipse(box);
                    canvas.DrawEllipse(box);
                    break;
                case ShapeType.Line:
                case ShapeType.Arrow:
                    var start = new PointF(this.LinePoints[0] - (float)this.X, this.LinePoints[1] - (float)this.Y);
                    var end = new PointF(this.LinePoints[2] - (float)this.X, this.LinePoints[3] - (float)this.Y);
                    canvas.DrawLine(start, end);
                    if (this.ShapeType == ShapeType.Arrow)
                    {
                        DrawArrowHead(canvas, start, end, this.StrokeThickness * 4 + 6);
                    }

                    break;
                case ShapeType.Polyline:
                case ShapeType.Polygon:
                    if (this.PolylinePoints is { Count: > 1 })
                    {
                        var path = new PathF(this.PolylinePoints[0].X - (float)this.X, this.PolylinePoints[0].Y - (float)this.Y);
                        for (int i = 1; i < this.PolylinePoints.Count; i++)
                        {
                            path.LineTo(this.PolylinePoints[i].X - (float)this.X, this.PolylinePoints[i].Y - (float)this.Y);
                        }

                        if (this.ShapeType == ShapeType.Polygon)
                        {
                            path.Close();
                            canvas.FillPath(path);
                        }

                        canvas.DrawPath(path);
                    }

                    break;
            }

            canvas.RestoreState();
            base.OnDraw(canvas, dirtyRect);
        }

        /// <summary>
        /// Draws the two strokes of an open arrow head at the end of a line.
        /// </summary>
        internal static void DrawArrowHead(ICanvas canvas, PointF start, PointF end, float length)
        {
            double angle = Math.Atan2(end.Y - start.Y, end.X - start.X);
            foreach (var side in new[] { Math.PI * 5 / 6, -Math.PI * 5 / 6 })
            {
                canvas.DrawLine(end, new PointF(end.X + (float)(length * Math.Cos(angle + side)), end.Y + (float)(length * Math.Sin(angle + side))));
            }
        }
    }

    /// <summary>
    /// A view that hosts the text of a free text annotation (its children are the text views).
    /// </summary>
    public class FreeTextView : InteractiveGraphicsView
    {
    }

    /// <summary>
    /// A view that hosts the shapes marking text (highlight, underline, strike-out, squiggly).
    /// </summary>
    public class TextMarkupView : InteractiveGraphicsView
    {
        /// <summary>
        /// Gets the zoom the marks are drawn at.
        /// </summary>
        internal virtual double ZoomFactor => 1d;
    }

    /// <summary>
    /// A view that hosts the icon of a sticky note.
    /// </summary>
    public class StickyNoteView : InteractiveGraphicsView
    {
    }

    /// <summary>
    /// A view that hosts a stamp's image.
    /// </summary>
    public class StampView : InteractiveGraphicsView
    {
        public StampView(float opacity)
            : base(1f, opacity, Colors.Transparent, Colors.Transparent)
        {
        }
    }

    /// <summary>
    /// The eraser cursor: a circle of the eraser's thickness.
    /// </summary>
    public class InkEraserView : SfView
    {
        public InkEraserView(float thickness)
        {
            this.Thickness = thickness;
            this.DrawingOrder = DrawingOrder.BelowContentAndOnTop;
            this.InputTransparent = true;
        }

        public float Thickness { get; set; }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.StrokeColor = Colors.Gray;
            canvas.StrokeSize = 1;
            canvas.DrawEllipse(0.5f, 0.5f, Math.Max(0, this.Thickness - 1), Math.Max(0, this.Thickness - 1));
        }
    }
}
