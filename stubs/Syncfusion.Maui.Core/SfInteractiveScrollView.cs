// Stands in for Syncfusion.Maui.Core.Internals' SfInteractiveScrollView (and ScrollChangedEventArgs): a view that
// scrolls one content view along one axis.
namespace Syncfusion.Maui.Core.Internals
{
    public class ScrollChangedEventArgs : EventArgs
    {
        public ScrollChangedEventArgs(double scrollX, double scrollY)
        {
            this.ScrollX = scrollX;
            this.ScrollY = scrollY;
        }

        public double ScrollX { get; }

        public double ScrollY { get; }
    }

    /// <summary>
    /// Shows its content at its natural length along the scroll axis, shifted by the scroll offset (from the right end
    /// in right-to-left).
    /// </summary>
    public class SfInteractiveScrollView : SfView
    {
        private View? content;

        public event EventHandler<ScrollChangedEventArgs>? ScrollChanged;

        public ScrollOrientation Orientation { get; set; } = ScrollOrientation.Horizontal;

        public double ScrollX { get; private set; }

        public double ScrollY { get; private set; }

        /// <summary>
        /// Gets the content's natural size from the last measure.
        /// </summary>
        public Size ContentSize { get; private set; }

        public View? Content
        {
            get => this.content;
            set
            {
                if (this.content != null)
                {
                    this.Children.Remove(this.content);
                }

                this.content = value;
                if (value != null)
                {
                    this.Children.Add(value);
                }
            }
        }

        /// <summary>
        /// Scrolls to the offset, kept between 0 and the content length less the viewport length.
        /// </summary>
        public void ScrollTo(double scrollX, double scrollY)
        {
            var x = Math.Max(0, Math.Min(scrollX, this.ContentSize.Width - this.Width));
            var y = Math.Max(0, Math.Min(scrollY, this.ContentSize.Height - this.Height));
            if (x == this.ScrollX && y == this.ScrollY)
            {
                return;
            }

            this.ScrollX = x;
            this.ScrollY = y;
            this.InvalidateMeasure();
            this.ScrollChanged?.Invoke(this, new ScrollChangedEventArgs(x, y));
        }

        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            if (this.content == null)
            {
                return Size.Zero;
            }

            bool horizontal = this.Orientation == ScrollOrientation.Horizontal;
            this.ContentSize = ((IView)this.content).Measure(horizontal ? double.PositiveInfinity : widthConstraint, horizontal ? heightConstraint : double.PositiveInfinity);
            return new Size(Math.Min(this.ContentSize.Width, widthConstraint), Math.Min(this.ContentSize.Height, heightConstraint));
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            if (this.content != null)
            {
                bool horizontal = this.Orientation == ScrollOrientation.Horizontal;
                // Right-to-left, a horizontal offset counts from the right end, where the content starts.
                double x = horizontal && ((IVisualElementController)this).EffectiveFlowDirection.HasFlag(EffectiveFlowDirection.RightToLeft)
                    ? bounds.X - Math.Max(0, this.ContentSize.Width - bounds.Width) + this.ScrollX
                    : bounds.X - this.ScrollX;
                ((IView)this.content).Arrange(new Rect(x, bounds.Y - this.ScrollY, horizontal ? Math.Max(this.ContentSize.Width, bounds.Width) : bounds.Width, horizontal ? bounds.Height : Math.Max(this.ContentSize.Height, bounds.Height)));
            }

            return bounds.Size;
        }
    }
}
