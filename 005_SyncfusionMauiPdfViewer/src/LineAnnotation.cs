using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A straight line, or an arrow when its end has an open arrow head. Its points are the start and end, as
    /// x1, y1, x2, y2 in page points; its bounds are the box around them, grown by half the border width.
    /// </summary>
    public class LineAnnotation : ShapeAnnotation
    {
        private float[] points;

        /// <summary>
        /// Initializes a plain line between the given points with the given border width.
        /// </summary>
        internal LineAnnotation(float[] points, float borderWidth)
            : this(points, borderWidth, LineEndingStyle.None)
        {
        }

        /// <summary>
        /// Initializes a line between the given points with the given border width and line ending.
        /// </summary>
        internal LineAnnotation(float[] points, float borderWidth, LineEndingStyle lineEndingStyle)
        {
            this.points = points;
            this.LineEndingStyle = lineEndingStyle;
            this.SetThickness(borderWidth);
        }

        /// <summary>
        /// Gets how the end of the line is drawn: none for a line, an open arrow head for an arrow.
        /// </summary>
        public LineEndingStyle LineEndingStyle { get; }

        /// <summary>
        /// Gets or sets the start and end points, as x1, y1, x2, y2 in page points.
        /// </summary>
        public float[] Points
        {
            get
            {
                return this.points;
            }

            set
            {
                if (this.points != value && !this.OnPropertyChanging(nameof(this.Points)))
                {
                    float[] oldValue = this.points;
                    this.points = value;
                    this.UpdateBounds();
                    this.OnPropertyChanged(nameof(this.Points), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the points when the current move began; a move puts the points at these plus the
        /// distance the bounds moved since.
        /// </summary>
        internal float[] ChangingPoints { get; set; } = new float[4];

        /// <summary>
        /// Gets or sets the bounds when the current move began.
        /// </summary>
        internal RectF? ChangingBounds { get; set; }

        /// <summary>
        /// Moves the line with its bounds: the points follow the distance the bounds moved since the move
        /// began. A line whose bounds cannot change keeps its points.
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
                    float offsetX = value.X - this.ChangingBounds.Value.X;
                    float offsetY = value.Y - this.ChangingBounds.Value.Y;
                    this.points = new float[] { this.ChangingPoints[0] + offsetX, this.ChangingPoints[1] + offsetY, this.ChangingPoints[2] + offsetX, this.ChangingPoints[3] + offsetY };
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
            this.SetBounds(GetBounds(new[] { new PointF(this.points[0], this.points[1]), new PointF(this.points[2], this.points[3]) }, this.BorderWidth));
            this.ChangingPoints = (float[])this.points.Clone();
            this.ChangingBounds = this.BoundingBox;
        }
    }
}
