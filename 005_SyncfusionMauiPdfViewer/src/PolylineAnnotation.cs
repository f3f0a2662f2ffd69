using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An open path through several points, in page points; its bounds are the box around them, grown by
    /// half the border width.
    /// </summary>
    public class PolylineAnnotation : ShapeAnnotation
    {
        private List<PointF> points;

        /// <summary>
        /// Initializes a polyline through the given points with the given border width.
        /// </summary>
        internal PolylineAnnotation(List<PointF> points, float borderWidth)
        {
            this.points = points;
            this.SetThickness(borderWidth);
        }

        /// <summary>
        /// Gets or sets the points of the path, in page points.
        /// </summary>
        public List<PointF> Points
        {
            get
            {
                return this.points;
            }

            set
            {
                if (this.points != value && !this.OnPropertyChanging(nameof(this.Points)))
                {
                    List<PointF> oldValue = this.points;
                    this.points = value;
                    this.UpdateBounds();
                    this.OnPropertyChanged(nameof(this.Points), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the points when the current move began.
        /// </summary>
        internal List<PointF> ChangingPoints { get; set; } = new List<PointF>();

        /// <summary>
        /// Gets or sets the bounds when the current move began.
        /// </summary>
        internal RectF? ChangingBounds { get; set; }

        /// <summary>
        /// Moves the path with its bounds: the points follow the distance the bounds moved since the move
        /// began.
        /// </summary>
        public override RectF Bounds
        {
            get
            {
                return base.Bounds;
            }

            set
            {
                if (value != this.BoundingBox && !this.OnPropertyChanging(nameof(this.BoundingBox)) && this.ChangingBounds.HasValue)
                {
                    this.points = PolygonAnnotation.Offset(this.ChangingPoints, value.X - this.ChangingBounds.Value.X, value.Y - this.ChangingBounds.Value.Y);
                }

                base.Bounds = value;
            }
        }

        /// <summary>
        /// Sets the border width and fits the bounds to it.
        /// </summary>
        internal override void SetThickness(float thickness)
        {
            base.SetThickness(thickness);
            this.UpdateBounds();
        }

        /// <summary>
        /// Fits the bounds to the points and border width without raising a change, and takes the points
        /// and bounds as the start of the next move.
        /// </summary>
        internal void UpdateBounds()
        {
            this.SetBounds(GetBounds(this.points, this.BorderWidth));
            this.ChangingPoints = new List<PointF>(this.points);
            this.ChangingBounds = this.BoundingBox;
        }
    }

    /// <summary>
    /// A closed shape through several points, in page points, with its fill colour and border style.
    /// </summary>
    public class PolygonAnnotation : ShapeAnnotation
    {
        private List<PointF> points;

        private BorderStyle borderStyle = AnnotationConstants.DefaultBorderStyle;

        /// <summary>
        /// Initializes a polygon through the given points with the given border width.
        /// </summary>
        internal PolygonAnnotation(List<PointF> points, float borderWidth)
        {
            this.points = points;
            this.SetThickness(borderWidth);
        }

        /// <summary>
        /// Gets or sets the corners of the polygon, in page points.
        /// </summary>
        public List<PointF> Points
        {
            get
            {
                return this.points;
            }

            set
            {
                if (this.points != value && !this.OnPropertyChanging(nameof(this.Points)))
                {
                    List<PointF> oldValue = this.points;
                    this.points = value;
                    this.UpdateBounds();
                    this.OnPropertyChanged(nameof(this.Points), oldValue, value);
                }
            }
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
        /// Gets or sets the corners when the current move began.
        /// </summary>
        internal List<PointF> ChangingPoints { get; set; } = new List<PointF>();

        /// <summary>
        /// Gets or sets the bounds when the current move began.
        /// </summary>
        internal RectF? ChangingBounds { get; set; }

        /// <summary>
        /// Moves the polygon with its bounds: the corners follow the distance the bounds moved since the move
        /// began.
        /// </summary>
        public override RectF Bounds
        {
            get
            {
                return base.Bounds;
            }

            set
            {
                if (value != this.BoundingBox && !this.OnPropertyChanging(nameof(this.BoundingBox)) && this.ChangingBounds.HasValue)
                {
                    this.points = Offset(this.ChangingPoints, value.X - this.ChangingBounds.Value.X, value.Y - this.ChangingBounds.Value.Y);
                }

                base.Bounds = value;
            }
        }

        /// <summary>
        /// Sets the border style without raising a change.
        /// </summary>
        internal void SetBorderStyleWithoutNotification(BorderStyle style)
        {
            this.borderStyle = style;
        }

        /// <summary>
        /// Sets the border width and fits the bounds to it.
        /// </summary>
        internal override void SetThickness(float thickness)
        {
            base.SetThickness(thickness);
            this.UpdateBounds();
        }

        /// <summary>
        /// Fits the bounds to the corners and border width without raising a change, and takes the corners
        /// and bounds as the start of the next move.
        /// </summary>
        internal void UpdateBounds()
        {
            this.SetBounds(GetBounds(this.points, this.BorderWidth));
            this.ChangingPoints = new List<PointF>(this.points);
            this.ChangingBounds = this.BoundingBox;
        }

        /// <summary>
        /// Gives the points moved by the given distance.
        /// </summary>
        internal static List<PointF> Offset(List<PointF> points, float offsetX, float offsetY)
        {
            return points.Select(point => new PointF(point.X + offsetX, point.Y + offsetY)).ToList();
        }
    }
}
