// Stands in for Syncfusion.Maui.Core.Annotations' drawing canvases: AnnotationCanvas draws a new shape while the
// pointer is dragged (a polyline or polygon vertex by vertex with taps) and hands it on when done; InkCanvas collects
// one ink stroke per press-move-release.
using Syncfusion.Maui.Core.Internals;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;

namespace Syncfusion.Maui.Core.Annotations
{
    /// <summary>
    /// A transparent layer over the page that draws the shape being created.
    /// </summary>
    public class AnnotationCanvas : SfView, ITouchListener
    {
        private readonly float[] linePoints = new float[4];
        private readonly List<PointF> polylinePoints = new();
        private PointF? hoverPoint;

        public AnnotationCanvas()
        {
            this.DrawingOrder = DrawingOrder.BelowContentAndOnTop;
        }

        /// <summary>
        /// Gets or sets the shape the canvas draws.
        /// </summary>
        internal ShapeType ShapeType { get; set; }

        /// <summary>
        /// Gets or sets the handler a drawn view is handed to.
        /// </summary>
        internal Action<AnnotationViewEventArgs>? OnDrawingCompleted { get; set; }

        protected bool IsPressed { get; set; }

        protected bool IsMoved { get; set; }

        protected virtual Color StrokeColor => Colors.Black;

        protected virtual float StrokeThickness => 1f;

        protected new virtual float Opacity => 1f;

        protected virtual Color FillColor => Colors.Transparent;

        protected virtual BorderStyle BorderStyle => BorderStyle.Solid;

        private bool IsPolyShape => this.ShapeType == ShapeType.Polyline || this.ShapeType == ShapeType.Polygon;

        /// <summary>
        /// Press starts a shape, moves stretch it, release completes it; a polyline or polygon takes one vertex per
        /// release and is completed by a tap on its first vertex (or a second tap on its last).
        /// </summary>
        public virtual void OnTouch(PointerEventArgs e)
        {
            var point = this.Clamp(e.TouchPoint);
            if (this.IsPolyShape)
            {
                this.OnPolyShapeTouch(e, point);
                return;
            }

            switch (e.Action)
            {
                case PointerActions.Pressed:
                    this.linePoints[0] = this.linePoints[2] = point.X;
                    this.linePoints[1] = this.linePoints[3] = point.Y;
                    this.IsPressed = true;
                    break;
                case PointerActions.Moved:
                    if (this.IsPressed)
                    {
                        this.IsMoved = true;
                        this.linePoints[2] = point.X;
                        this.linePoints[3] = point.Y;
                        this.InvalidateDrawable();
                        this.OnDragBegan(e);
                    }

                    break;
                case PointerActions.Released:
                case PointerActions.Cancelled:
                    if (this.IsPressed && this.IsMoved)
                    {
                        var bounds = RectF.FromLTRB(Math.Min(this.linePoints[0], this.linePoints[2]), Math.Min(this.linePoints[1], this.linePoints[3]), Math.Max(this.linePoints[0], this.linePoints[2]), Math.Max(this.linePoints[1], this.linePoints[3]));
                        var view = this.CreateDrawable(bounds);
                        view.LinePoints = (float[])this.linePoints.Clone();
                        this.OnShapeCompleted(e, view, bounds, view.LinePoints, null);
                    }

                    this.IsPressed = this.IsMoved = false;
                    this.InvalidateDrawable();
                    break;
            }
        }

        /// <summary>
        /// Tells whether a tap that would add a vertex falls on the page the shape was started on.
        /// </summary>
        internal virtual bool IsTappedOnSamePage(TapEventArgs e) => true;

        /// <summary>
        /// Forgets the page a polyline or polygon was started on.
        /// </summary>
        internal virtual void ResetTappedPageNumber(TapEventArgs e)
        {
        }

        /// <summary>
        /// Called with the finished shape (bounds and points in the canvas's coordinates); hands the view to
        /// <see cref="OnDrawingCompleted"/> and ends the drag.
        /// </summary>
        internal virtual void OnShapeCompleted(PointerEventArgs e, ShapeDrawableView shapeDrawable, RectF bounds, float[] linePoints, List<PointF>? polylinePoints)
        {
            this.OnDrawingCompleted?.Invoke(new AnnotationViewEventArgs(shapeDrawable));
            this.InvalidateDrawable();
            this.OnDragEnded(e);
        }

        /// <summary>
        /// Tells the container a drag on the canvas is running (it stops panning meanwhile).
        /// </summary>
        protected void OnDragBegan(PointerEventArgs e)
        {
            (this.Parent as AnnotationContainer)?.RaiseDragBegan(e);
        }

        /// <summary>
        /// Tells the container the drag on the canvas ended.
        /// </summary>
        protected void OnDragEnded(PointerEventArgs e)
        {
            (this.Parent as AnnotationContainer)?.RaiseDragEnded(e);
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.SaveState();
            canvas.StrokeColor = this.StrokeColor;
            canvas.FillColor = this.FillColor;
            canvas.Alpha = this.Opacity;
            canvas.StrokeSize = this.StrokeThickness;
            if (this.BorderStyle == BorderStyle.Cloudy)
            {
                canvas.StrokeDashPattern = new float[] { 2, 2 };
            }

            if (this.IsPolyShape && this.polylinePoints.Count > 0)
            {
                var path = new PathF(this.polylinePoints[0]);
                foreach (var vertex in this.polylinePoints.Skip(1))
                {
                    path.LineTo(vertex);
                }

                if (this.hoverPoint != null)
                {
                    path.LineTo(this.hoverPoint.Value);
                }

                canvas.DrawPath(path);
            }
            else if (this.IsPressed && this.IsMoved)
            {
                var start = new PointF(this.linePoints[0], this.linePoints[1]);
                var end = new PointF(this.linePoints[2], this.linePoints[3]);
                var box = RectF.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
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
                    default:
                        canvas.DrawLine(start, end);
                        if (this.ShapeType == ShapeType.Arrow)
                        {
                            ShapeDrawableView.DrawArrowHead(canvas, start, end, this.StrokeThickness * 4 + 6);
                        }

                        break;
                }
            }

            canvas.RestoreState();
        }

        private void OnPolyShapeTouch(PointerEventArgs e, PointF point)
        {
            switch (e.Action)
            {
                case PointerActions.Pressed:
                    this.IsPressed = true;
                    break;
                case PointerActions.Moved:
                case PointerActions.Hover:
                    if (this.polylinePoints.Count > 0)
                    {
                        this.hoverPoint = point;
                        this.InvalidateDrawable();
                    }

                    break;
                case PointerActions.Released:
                    if (!this.IsPressed)
                    {
                        break;
                    }

                    this.IsPressed = false;
                    var tap = new TapEventArgs(e.TouchPoint, 1);
                    if (this.polylinePoints.Count > 0 && !this.IsTappedOnSamePage(tap))
                    {
                        break;
                    }

                    const float closeDistance = 10f;
                    bool closes = this.polylinePoints.Count > 1
                        && (Distance(point, this.polylinePoints[0]) <= closeDistance || Distance(point, this.polylinePoints[^1]) <= closeDistance);
                    if (!closes)
                    {
                        this.polylinePoints.Add(point);
                        this.OnDragBegan(e);
                        this.InvalidateDrawable();
                        break;
                    }

                    var vertices = new List<PointF>(this.polylinePoints);
                    if (this.ShapeType == ShapeType.Polygon && Distance(vertices[0], vertices[^1]) > 0)
                    {
                        vertices.Add(vertices[0]);
                    }

                    var bounds = RectF.FromLTRB(vertices.Min(p => p.X), vertices.Min(p => p.Y), vertices.Max(p => p.X), vertices.Max(p => p.Y));
                    var view = this.CreateDrawable(bounds);
                    view.PolylinePoints = vertices;
                    this.polylinePoints.Clear();
                    this.hoverPoint = null;
                    this.ResetTappedPageNumber(tap);
                    this.OnShapeCompleted(e, view, bounds, new float[4], vertices);
                    break;
            }
        }

        private ShapeDrawableView CreateDrawable(RectF bounds)
        {
            return new ShapeDrawableView(this.ShapeType, this.StrokeThickness, this.Opacity, this.StrokeColor, this.FillColor) { BorderStyle = this.BorderStyle };
        }

        private PointF Clamp(Point point)
        {
            double width = this.Width > 0 ? this.Width : double.MaxValue;
            double height = this.Height > 0 ? this.Height : double.MaxValue;
            return new PointF((float)Math.Clamp(point.X, 0, width), (float)Math.Clamp(point.Y, 0, height));
        }

        private static float Distance(PointF a, PointF b) => (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    /// <summary>
    /// A canvas that collects an ink stroke (x, y pairs) from press to release.
    /// </summary>
    public class InkCanvas : AnnotationCanvas
    {
        /// <summary>
        /// Gets the points of the stroke being drawn, x and y in turn.
        /// </summary>
        protected List<float>? StrokePoints { get; private set; }

        public override void OnTouch(PointerEventArgs e)
        {
            var point = e.TouchPoint;
            switch (e.Action)
            {
                case PointerActions.Pressed:
                    this.StrokePoints = new List<float> { (float)point.X, (float)point.Y };
                    this.IsPressed = true;
                    this.InvalidateDrawable();
                    break;
                case PointerActions.Moved:
                    if (this.IsPressed && this.StrokePoints != null)
                    {
                        this.IsMoved = true;
                        this.StrokePoints.Add((float)point.X);
                        this.StrokePoints.Add((float)point.Y);
                        this.InvalidateDrawable();
                        this.OnDragBegan(e);
                    }

                    break;
                case PointerActions.Released:
                case PointerActions.Cancelled:
                    if (this.IsPressed && this.StrokePoints is { Count: >= 2 })
                    {
                        this.OnSingleStrokeCompleted(e);
                    }

                    this.IsPressed = this.IsMoved = false;
                    break;
            }
        }

        /// <summary>
        /// Called with each finished stroke; ends the drag and clears the stroke.
        /// </summary>
        internal virtual void OnSingleStrokeCompleted(PointerEventArgs e, InkDrawableView? inkView = null)
        {
            this.Reset();
            this.InvalidateDrawable();
            this.OnDragEnded(e);
        }

        /// <summary>
        /// Clears the stroke being drawn.
        /// </summary>
        internal virtual void Reset()
        {
            this.StrokePoints = null;
            this.IsPressed = this.IsMoved = false;
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.StrokePoints is not { Count: >= 2 })
            {
                return;
            }

            canvas.SaveState();
            canvas.StrokeColor = this.StrokeColor;
            canvas.Alpha = this.Opacity;
            canvas.StrokeSize = this.StrokeThickness;
            canvas.StrokeLineCap = LineCap.Round;
            canvas.StrokeLineJoin = LineJoin.Round;
            var path = new PathF(this.StrokePoints[0], this.StrokePoints[1]);
            for (int i = 2; i + 1 < this.StrokePoints.Count; i += 2)
            {
                path.LineTo(this.StrokePoints[i], this.StrokePoints[i + 1]);
            }

            canvas.DrawPath(path);
            canvas.RestoreState();
        }
    }
}
