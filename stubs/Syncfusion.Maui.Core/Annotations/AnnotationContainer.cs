// Stands in for Syncfusion.Maui.Core.Annotations' AnnotationContainer: the layer over a page that holds annotation
// views at their bounds, selects one on a tap, moves or resizes the selected one by dragging it or its corners,
// hands pointer input to a drawing canvas, and erases ink points.
using Syncfusion.Maui.Core.Internals;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;

namespace Syncfusion.Maui.Core.Annotations
{
    /// <summary>
    /// Holds annotation views, each placed at its layout bounds, and lets the user select and edit them.
    /// </summary>
    public class AnnotationContainer : AbsoluteLayout, ITouchListener
    {
        private const double TapSlop = 6;
        private const double HandleSize = 16;
        private Point? pressedPoint;
        private Rect pressedBounds;
        private int resizeCorner = -1;
        private bool dragging;
        private readonly List<InkDrawableView> erasedViews = new();
        private readonly List<List<List<float>>> erasedOldPoints = new();

        public AnnotationContainer()
        {
            this.AddTouchListener(this);
        }

        public event EventHandler<AnnotationViewEventArgs>? AnnotationViewAdded;

        public event EventHandler<AnnotationViewEventArgs>? AnnotationViewSelected;

        public event EventHandler<AnnotationViewEventArgs>? AnnotationViewDeselected;

        public event EventHandler<AnnotationViewEditedEventArgs>? AnnotationViewEdited;

        public event EventHandler<InkErasedEventArgs>? InkErased;

        public event EventHandler<PointerEventArgs>? AnnotationDragBegan;

        public event EventHandler<PointerEventArgs>? AnnotationDragEnded;

        /// <summary>
        /// Gets the selected view, if any.
        /// </summary>
        public InteractiveGraphicsView? SelectedAnnotationView { get; private set; }

        /// <summary>
        /// Gets the eraser shown over the page while ink is erased in it.
        /// </summary>
        internal InkEraserView? InkEraserView { get; private set; }

        /// <summary>
        /// Gets or sets whether a drawing canvas takes the pointer input (no selection meanwhile).
        /// </summary>
        internal bool IsDrawingModeOn { get; set; }

        internal virtual bool IsZooming => false;

        internal virtual double PageSizeMultiplier => 1d;

        internal virtual float ZoomFactor => 1f;

        internal virtual bool CanMoveSelectedAnnotation => true;

        internal virtual bool CanResizeSelectedAnnotation => true;

        internal virtual Size AnnotationMaxSize => new Size(this.Width, this.Height);

        internal virtual Size AnnotationMinimumSize => new Size(HandleSize, HandleSize);

        internal virtual bool IsStylusMode => false;

        /// <summary>
        /// Gets the width-to-height ratio a resize keeps; 0, or 1 (what the viewer gives for all but stamps and
        /// signatures), resizes freely.
        /// </summary>
        internal virtual float SelectedAnnotationAspectRatio => 0f;

        /// <summary>
        /// Adds the view at the bounds and child index (clamped to the children).
        /// </summary>
        internal void AddAnnotationView(InteractiveGraphicsView view, RectF bounds, int index)
        {
            this.Children.Insert(this.GetChildIndex(index), view);
            SetLayoutBounds((IView)view, bounds);
        }

        /// <summary>
        /// Gets the child index a view with the z-order takes: the z-order kept between 0 and the child count.
        /// </summary>
        internal int GetChildIndex(int zOrder) => Math.Clamp(zOrder, 0, this.Children.Count);

        internal void OnAnnotationViewAdded(InteractiveGraphicsView? view)
        {
            this.AnnotationViewAdded?.Invoke(this, new AnnotationViewEventArgs(view));
        }

        /// <summary>
        /// Selects the view (deselecting the one selected before); raises the selected event unless told not to.
        /// </summary>
        internal void Select(InteractiveGraphicsView view, bool suppressEvent)
        {
            if (this.SelectedAnnotationView == view)
            {
                return;
            }

            if (this.SelectedAnnotationView != null)
            {
                this.Deselect(this.SelectedAnnotationView);
            }

            this.SelectedAnnotationView = view;
            view.IsSelected = true;
            view.InvalidateDrawable();
            if (!suppressEvent)
            {
                this.AnnotationViewSelected?.Invoke(this, new AnnotationViewEventArgs(view));
            }
        }

        internal void Deselect(InteractiveGraphicsView? view)
        {
            if (view == null)
            {
                return;
            }

            view.IsSelected = false;
            view.InvalidateDrawable();
            if (this.SelectedAnnotationView == view)
            {
                this.SelectedAnnotationView = null;
            }

            this.AnnotationViewDeselected?.Invoke(this, new AnnotationViewEventArgs(view));
        }

        /// <summary>
        /// Gets the bounds a view takes in the container (a sticky note's with its unscaled size).
        /// </summary>
        internal Rect GetAnnotationBounds(InteractiveGraphicsView view)
        {
            var bounds = GetPlacedBounds(view);
            return view is StickyNoteView ? this.GetUnscalableStickyAnnotationBounds(bounds) : bounds;
        }

        /// <summary>
        /// A sticky note keeps its size on screen: it is drawn scaled by 1/zoom about its top-left corner.
        /// </summary>
        internal Rect GetUnscalableStickyAnnotationBounds(Rect bounds)
        {
            double zoom = this.ZoomFactor > 0 ? this.ZoomFactor : 1;
            return new Rect(bounds.X, bounds.Y, bounds.Width / zoom, bounds.Height / zoom);
        }

        internal virtual bool CanSelectAnnotationOnTap(IView annotationView, Point scaledPoint)
        {
            return annotationView is InteractiveGraphicsView view && view.IsVisible && this.GetAnnotationBounds(view).Contains(scaledPoint);
        }

        internal virtual bool CanEraseInkView(InteractiveGraphicsView inkView) => true;

        /// <summary>
        /// Selects the topmost view under the tap, or deselects the selected one when the tap hits none.
        /// </summary>
        /// <returns>Whether a view was selected.</returns>
        internal virtual bool OnTapToSelect(TapEventArgs e)
        {
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is InteractiveGraphicsView view && this.CanSelectAnnotationOnTap(view, e.TapPoint))
                {
                    this.Select(view, false);
                    return true;
                }
            }

            if (this.SelectedAnnotationView != null)
            {
                this.Deselect(this.SelectedAnnotationView);
            }

            return false;
        }

        /// <summary>
        /// Removes the ink points within half the thickness of the point (in the container's coordinates), splitting
        /// a stroke where points are removed, and gives the remaining strokes in page units. The erased ink and its
        /// points before are remembered for the erase gesture's <see cref="InkErased"/>.
        /// </summary>
        internal List<List<float>> EraseInkPoints(PointF point, InkDrawableView inkView, float thickness)
        {
            double multiplier = this.PageSizeMultiplier > 0 ? this.PageSizeMultiplier : 1;
            float radius = thickness / 2;
            var remaining = new List<List<float>>();
            bool changed = false;
            foreach (var stroke in inkView.PointsCollection)
            {
                var part = new List<float>();
                for (int i = 0; i + 1 < stroke.Count; i += 2)
                {
                    float dx = stroke[i] - point.X, dy = stroke[i + 1] - point.Y;
                    if (dx * dx + dy * dy <= radius * radius)
                    {
                        changed = true;
                        if (part.Count > 0)
                        {
                            remaining.Add(part);
                            part = new List<float>();
                        }
                    }
                    else
                    {
                        part.Add(stroke[i]);
                        part.Add(stroke[i + 1]);
                    }
                }

                if (part.Count > 0)
                {
                    remaining.Add(part);
                }
            }

            this.ShowEraser(point, thickness);
            if (changed)
            {
                if (!this.erasedViews.Contains(inkView))
                {
                    this.erasedViews.Add(inkView);
                    this.erasedOldPoints.Add(ToPageUnits(inkView.PointsCollection, multiplier));
                }

                inkView.SetPointsCollection(remaining);
                inkView.InvalidateDrawable();
            }

            return ToPageUnits(inkView.PointsCollection, multiplier);
        }

        /// <summary>
        /// Hands the pointer to a drawing canvas if one is a child (in drawing mode nothing is selected or dragged);
        /// otherwise drags or resizes the selected view, and turns a short press-release into a tap.
        /// </summary>
        public virtual void OnTouch(PointerEventArgs e)
        {
            var canvas = this.Children.OfType<AnnotationCanvas>().LastOrDefault();
            if (canvas != null || this.IsDrawingModeOn)
            {
                canvas?.OnTouch(e);
                this.EndEraseGesture(e);
                return;
            }

            var point = e.TouchPoint;
            switch (e.Action)
            {
                case PointerActions.Pressed:
                    this.pressedPoint = point;
                    this.dragging = false;
                    this.resizeCorner = -1;
                    if (this.SelectedAnnotationView is { } selected && !this.IsZooming)
                    {
                        this.pressedBounds = GetPlacedBounds(selected);
                        this.resizeCorner = this.CanResizeSelectedAnnotation ? this.HitCorner(this.pressedBounds, point) : -1;
                    }

                    break;
                case PointerActions.Moved:
                    if (this.pressedPoint is not { } start || this.SelectedAnnotationView is not { } view || this.IsZooming)
                    {
                        break;
                    }

                    if (!this.dragging && (this.resizeCorner >= 0 || (this.CanMoveSelectedAnnotation && this.pressedBounds.Contains(start)))
                        && (Math.Abs(point.X - start.X) > TapSlop || Math.Abs(point.Y - start.Y) > TapSlop))
                    {
                        this.dragging = true;
                        this.AnnotationDragBegan?.Invoke(this, e);
                    }

                    if (this.dragging)
                    {
                        SetLayoutBounds((IView)view, this.ResizeOrMove(start, point));
                    }

                    break;
                case PointerActions.Released:
                case PointerActions.Cancelled:
                    if (this.dragging && this.SelectedAnnotationView is { } edited)
                    {
                        var newBounds = GetLayoutBounds((IView)edited);
                        this.AnnotationDragEnded?.Invoke(this, e);
                        if (newBounds != this.pressedBounds)
                        {
                            this.AnnotationViewEdited?.Invoke(this, new AnnotationViewEditedEventArgs(edited, this.pressedBounds, newBounds));
                        }
                    }
                    else if (e.Action == PointerActions.Released && this.pressedPoint is { } pressed
                        && Math.Abs(point.X - pressed.X) <= TapSlop && Math.Abs(point.Y - pressed.Y) <= TapSlop)
                    {
                        this.OnTapToSelect(new TapEventArgs(point, 1));
                    }

                    this.pressedPoint = null;
                    this.dragging = false;
                    this.EndEraseGesture(e);
                    break;
            }
        }

        /// <summary>
        /// A drawing canvas spans the whole container, so shapes can be drawn anywhere on the page.
        /// </summary>
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is AnnotationCanvas canvas)
            {
                SetLayoutFlags((IView)canvas, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
                SetLayoutBounds((IView)canvas, new Rect(0, 0, 1, 1));
            }
        }

        internal void RaiseDragBegan(PointerEventArgs e) => this.AnnotationDragBegan?.Invoke(this, e);

        internal void RaiseDragEnded(PointerEventArgs e) => this.AnnotationDragEnded?.Invoke(this, e);

        /// <summary>
        /// At the end of a gesture that erased ink, reports every ink it touched with its points before and after.
        /// </summary>
        private void EndEraseGesture(PointerEventArgs e)
        {
            if (e.Action != PointerActions.Released && e.Action != PointerActions.Cancelled)
            {
                return;
            }

            if (this.InkEraserView != null)
            {
                this.Children.Remove(this.InkEraserView);
                this.InkEraserView = null;
            }

            if (this.erasedViews.Count == 0)
            {
                return;
            }

            double multiplier = this.PageSizeMultiplier > 0 ? this.PageSizeMultiplier : 1;
            var args = new InkErasedEventArgs(new List<InkDrawableView>(this.erasedViews), new List<List<List<float>>>(this.erasedOldPoints), this.erasedViews.Select(v => ToPageUnits(v.PointsCollection, multiplier)).ToList());
            this.erasedViews.Clear();
            this.erasedOldPoints.Clear();
            this.InkErased?.Invoke(this, args);
        }

        /// <summary>
        /// Shows the eraser, a circle of its thickness, centred where it erases (until the gesture ends).
        /// </summary>
        private void ShowEraser(PointF point, float thickness)
        {
            if (this.InkEraserView == null)
            {
                this.InkEraserView = new InkEraserView(thickness);
                this.Children.Add(this.InkEraserView);
            }

            this.InkEraserView.Thickness = thickness;
            SetLayoutBounds((IView)this.InkEraserView, new Rect(point.X - (thickness / 2), point.Y - (thickness / 2), thickness, thickness));
            this.InkEraserView.InvalidateDrawable();
        }

        /// <summary>
        /// The corner (0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left) whose handle is under the point, or -1.
        /// </summary>
        private int HitCorner(Rect bounds, Point point)
        {
            var corners = new[] { new Point(bounds.Left, bounds.Top), new Point(bounds.Right, bounds.Top), new Point(bounds.Right, bounds.Bottom), new Point(bounds.Left, bounds.Bottom) };
            for (int i = 0; i < corners.Length; i++)
            {
                if (Math.Abs(point.X - corners[i].X) <= HandleSize / 2 && Math.Abs(point.Y - corners[i].Y) <= HandleSize / 2)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The bounds after dragging from start to point: moved, or resized at the grabbed corner within the minimum
        /// and maximum size (keeping the aspect ratio if one is set), kept inside the container.
        /// </summary>
        private Rect ResizeOrMove(Point start, Point point)
        {
            double dx = point.X - start.X, dy = point.Y - start.Y;
            var b = this.pressedBounds;
            double maxWidth = this.Width > 0 ? this.Width : double.MaxValue, maxHeight = this.Height > 0 ? this.Height : double.MaxValue;
            if (this.resizeCorner < 0)
            {
                double x = Math.Clamp(b.X + dx, 0, Math.Max(0, maxWidth - b.Width));
                double y = Math.Clamp(b.Y + dy, 0, Math.Max(0, maxHeight - b.Height));
                return new Rect(x, y, b.Width, b.Height);
            }

            double left = b.Left, top = b.Top, right = b.Right, bottom = b.Bottom;
            if (this.resizeCorner == 0 || this.resizeCorner == 3) left += dx; else right += dx;
            if (this.resizeCorner == 0 || this.resizeCorner == 1) top += dy; else bottom += dy;
            var min = this.AnnotationMinimumSize;
            var max = this.AnnotationMaxSize;
            double width = Math.Clamp(right - left, min.Width, Math.Max(min.Width, max.Width));
            double height = Math.Clamp(bottom - top, min.Height, Math.Max(min.Height, max.Height));
            float ratio = this.SelectedAnnotationAspectRatio;
            if (ratio > 0 && ratio != 1)
            {
                height = width / ratio;
            }

            left = (this.resizeCorner == 0 || this.resizeCorner == 3) ? b.Right - width : b.Left;
            top = (this.resizeCorner == 0 || this.resizeCorner == 1) ? b.Bottom - height : b.Top;
            return new Rect(Math.Max(0, left), Math.Max(0, top), width, height);
        }

        /// <summary>
        /// Where the container placed the view (its layout bounds), or its laid-out bounds if it was not placed.
        /// </summary>
        private static Rect GetPlacedBounds(View view)
        {
            return view.IsSet(LayoutBoundsProperty) ? GetLayoutBounds((BindableObject)view) : view.Bounds;
        }

        private static List<List<float>> ToPageUnits(List<List<float>> strokes, double multiplier)
        {
            return strokes.Select(stroke => stroke.Select(v => (float)(v / multiplier)).ToList()).ToList();
        }
    }
}
