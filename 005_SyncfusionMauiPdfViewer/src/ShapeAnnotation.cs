using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An annotation drawn as a shape: a square, circle, line, polyline or polygon. Its border width is in
    /// page points; -1 means not set yet, and the viewer then takes the width from the shape's settings.
    /// </summary>
    public abstract class ShapeAnnotation : Annotation
    {
        private float borderWidth = -1;

        /// <summary>
        /// Gets or sets the width of the shape's border, in page points.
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
                    this.SetThickness(value);
                    this.OnPropertyChanged(nameof(this.BorderWidth), oldValue, this.borderWidth);
                }
            }
        }

        /// <summary>
        /// Sets the border width without raising a change.
        /// </summary>
        internal virtual void SetThickness(float thickness)
        {
            this.borderWidth = thickness;
        }

        /// <summary>
        /// Gives the box around the points, grown by half the border width on each side so that it holds the
        /// stroke. An empty list gives an empty box.
        /// </summary>
        internal static RectF GetBounds(IList<PointF> points, float borderWidth)
        {
            if (points.Count == 0)
            {
                return RectF.Zero;
            }

            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (PointF point in points)
            {
                left = System.Math.Min(left, point.X);
                top = System.Math.Min(top, point.Y);
                right = System.Math.Max(right, point.X);
                bottom = System.Math.Max(bottom, point.Y);
            }

            float half = System.Math.Max(borderWidth, 0) / 2;
            return new RectF(left - half, top - half, right - left + 2 * half, bottom - top + 2 * half);
        }
    }

    /// <summary>
    /// A rectangle on a page, with its border style (solid or cloudy).
    /// </summary>
    public class SquareAnnotation : ShapeAnnotation
    {
        private BorderStyle borderStyle = AnnotationConstants.DefaultBorderStyle;

        /// <summary>
        /// Initializes a rectangle with the given bounds, in page points.
        /// </summary>
        public SquareAnnotation(RectF bounds)
        {
            this.SetBounds(bounds);
        }

        /// <summary>
        /// Gets or sets how the border is drawn.
        /// </summary>
        public BorderStyle BorderStyle
        {
            get
            {
                return this.borderStyle;
            }

            set
            {
                if (this.borderStyle != value && !this.OnPropertyChanging(nameof(this.BorderStyle)))
                {
                    BorderStyle oldValue = this.borderStyle;
                    this.borderStyle = value;
                    this.OnPropertyChanged(nameof(this.BorderStyle), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Sets the border style without raising a change.
        /// </summary>
        internal void SetBorderStyleWithoutNotification(BorderStyle style)
        {
            this.borderStyle = style;
        }
    }

    /// <summary>
    /// An ellipse on a page, fitting its bounds.
    /// </summary>
    public class CircleAnnotation : ShapeAnnotation
    {
        /// <summary>
        /// Initializes an ellipse fitting the given bounds, in page points.
        /// </summary>
        public CircleAnnotation(RectF bounds)
        {
            this.SetBounds(bounds);
        }
    }
}
