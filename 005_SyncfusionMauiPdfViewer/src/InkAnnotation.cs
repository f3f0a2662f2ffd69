using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A freehand drawing: strokes of x, y pairs in page points. Its bounds are the box around the strokes,
    /// grown by half the border width; resizing or moving the bounds moves and scales the strokes with them.
    /// While the user is still drawing with aggregated strokes the ink is wet; it dries when the session ends.
    /// </summary>
    public class InkAnnotation : Annotation
    {
        private List<List<float>> pointsCollection;

        private float borderWidth = -1;

        /// <summary>
        /// Initializes an ink with the given strokes on the given page (1 for the first page).
        /// </summary>
        public InkAnnotation(List<List<float>> pointsCollection, int pageNumber)
        {
            this.pointsCollection = pointsCollection;
            this.PageNumber = pageNumber;
            this.SetBounds(GetInkBounds(pointsCollection, 0));
        }

        /// <summary>
        /// Initializes an ink just drawn, with its strokes, border width and whether it is still being drawn.
        /// </summary>
        internal InkAnnotation(List<List<float>> pointsCollection, float borderWidth, InkState state)
        {
            this.pointsCollection = pointsCollection;
            this.State = state;
            this.SetThickness(borderWidth);
        }

        /// <summary>
        /// Gets or sets the strokes, each a list of x, y pairs in page points. The bounds follow the strokes.
        /// </summary>
        public List<List<float>> PointsCollection
        {
            get
            {
                return this.pointsCollection;
            }

            set
            {
                if (this.pointsCollection != value && !this.OnPropertyChanging(nameof(this.PointsCollection)))
                {
                    List<List<float>> oldValue = this.pointsCollection;
                    this.pointsCollection = value;
                    this.CanTransformPoints = false;
                    this.BoundingBox = GetInkBounds(value, this.borderWidth);
                    this.OnPropertyChanged(nameof(this.PointsCollection), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the strokes, in page points.
        /// </summary>
        public float BorderWidth
        {
            get
            {
                return this.borderWidth;
            }

            set
            {
                if (this.borderWidth != value && !this.OnPropertyChanging(nameof(this.BorderWidth)))
                {
                    float oldValue = this.borderWidth;
                    this.borderWidth = value;
                    this.OnPropertyChanged(nameof(this.BorderWidth), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Moves and scales the strokes into the new bounds; an ink whose bounds cannot change keeps its strokes.
        /// </summary>
        public override RectF Bounds
        {
            get
            {
                return base.Bounds;
            }

            set
            {
                if (value != this.BoundingBox && !this.OnPropertyChanging(nameof(this.BoundingBox)))
                {
                    this.TransformInkPointsOnBoundsChange(value, 1);
                    this.CanTransformPoints = false;
                }

                base.Bounds = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the ink is still being drawn (wet) or done (dry).
        /// </summary>
        internal InkState State { get; set; }

        /// <summary>
        /// Gets or sets whether the view may fit the strokes to its new bounds when it is laid out; the ink
        /// clears it when it has placed its strokes itself.
        /// </summary>
        internal bool CanTransformPoints { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the ink is a handwritten signature.
        /// </summary>
        internal bool IsSignature { get; set; }

        /// <summary>
        /// Gets or sets whether the signature is placed in a signature form field.
        /// </summary>
        internal bool IsFormFieldSignature { get; set; }

        /// <summary>
        /// Gets or sets whether the signature's form field is read-only, which keeps the signature in place.
        /// </summary>
        internal bool IsOnReadOnlySignatureField { get; set; }

        /// <summary>
        /// Gets the width-to-height ratio a signature keeps while it is resized.
        /// </summary>
        internal float AspectRatio { get; private set; } = 1f;

        /// <summary>
        /// Sets the ratio a signature keeps while it is resized.
        /// </summary>
        internal void SetAspectRatio(float aspectRatio)
        {
            this.AspectRatio = aspectRatio;
        }

        /// <summary>
        /// Sets the stroke width without raising a change, and fits the bounds to it.
        /// </summary>
        internal void SetThickness(float thickness)
        {
            this.borderWidth = thickness;
            this.SetBounds(GetInkBounds(this.pointsCollection, thickness));
        }

        /// <summary>
        /// Grows or shrinks the bounds by half the change of the stroke width on each side, so that they keep
        /// holding the strokes.
        /// </summary>
        internal void UpdateBoundsWithThickness(float oldWidth, float newWidth)
        {
            float half = (Math.Max(newWidth, 0) - Math.Max(oldWidth, 0)) / 2;
            RectF box = this.BoundingBox;
            this.SetBounds(new RectF(box.X - half, box.Y - half, box.Width + 2 * half, box.Height + 2 * half));
            this.CanTransformPoints = false;
        }

        /// <summary>
        /// Moves and scales the strokes so that, with their stroke width, they fill the given bounds. The
        /// width and height of the bounds are given enlarged by the scale, which is taken out. Strokes that
        /// already fill the bounds stay as they are.
        /// </summary>
        internal void TransformInkPointsOnBoundsChange(RectF bounds, float scale)
        {
            if (scale <= 0)
            {
                scale = 1;
            }

            float half = Math.Max(this.borderWidth, 0) / 2;
            RectF current = GetInkBounds(this.pointsCollection, this.borderWidth);
            RectF target = new RectF(bounds.X, bounds.Y, bounds.Width / scale, bounds.Height / scale);
            float fromWidth = current.Width - 2 * half, fromHeight = current.Height - 2 * half;
            float toWidth = Math.Max(target.Width - 2 * half, 0), toHeight = Math.Max(target.Height - 2 * half, 0);
            float scaleX = fromWidth > 0 ? toWidth / fromWidth : 1;
            float scaleY = fromHeight > 0 ? toHeight / fromHeight : 1;
            const float tolerance = 0.01f;
            if (Math.Abs(target.X - current.X) < tolerance && Math.Abs(target.Y - current.Y) < tolerance && Math.Abs(scaleX - 1) < tolerance / 100 && Math.Abs(scaleY - 1) < tolerance / 100)
            {
                return;
            }

            // New lists, so that the strokes kept by undo steps and by the eraser stay as they were.
            var transformed = new List<List<float>>();
            foreach (List<float> stroke in this.pointsCollection)
            {
                var points = new List<float>(stroke.Count);
                for (int i = 0; i + 1 < stroke.Count; i += 2)
                {
                    points.Add(target.X + half + (stroke[i] - current.X - half) * scaleX);
                    points.Add(target.Y + half + (stroke[i + 1] - current.Y - half) * scaleY);
                }

                transformed.Add(points);
            }

            this.pointsCollection = transformed;
        }

        /// <summary>
        /// Gives the box around the strokes, grown by half the stroke width on each side; no points give an
        /// empty box.
        /// </summary>
        internal static RectF GetInkBounds(List<List<float>> pointsCollection, float borderWidth)
        {
            var points = new List<PointF>();
            foreach (List<float> stroke in pointsCollection)
            {
                for (int i = 0; i + 1 < stroke.Count; i += 2)
                {
                    points.Add(new PointF(stroke[i], stroke[i + 1]));
                }
            }

            return ShapeAnnotation.GetBounds(points, borderWidth);
        }
    }
}
