using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// The view of a <see cref="SeparatorToolbarItem"/>: a 10 long gap across the main axis with a line of the
    /// toolbar's divider colour in its middle. Made on its own, as a view in a toolbar item, it draws a vertical line of
    /// its <see cref="Color"/>.
    /// </summary>
    internal class SeparatorView : SfView
    {
        private const double SeparatorLength = 10;

        private readonly bool showLine;

        internal SeparatorView(SeparatorToolbarItem separatorItem, IToolbarView toolbar, bool showLine)
        {
            this.Toolbar = toolbar;
            this.showLine = showLine;
            this.DrawingOrder = DrawingOrder.BelowContent;
        }

        internal SeparatorView(bool showLine)
        {
            this.showLine = showLine;
            this.DrawingOrder = DrawingOrder.BelowContent;
        }

        internal IToolbarView? Toolbar { get; private set; }

        /// <summary>
        /// Gets or sets the colour of the line of a separator made on its own; one in a toolbar takes the toolbar's.
        /// </summary>
        internal Color? Color { get; set; }

        internal void Dispose()
        {
            this.Toolbar = null;
        }

        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            bool isHorizontal = this.Toolbar?.Orientation != ToolbarOrientation.Vertical;
            return isHorizontal ? new Size(SeparatorLength, 0) : new Size(0, SeparatorLength);
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (!this.showLine || (this.Toolbar is not ToolBarBase && this.Color == null))
            {
                return;
            }

            var toolbar = this.Toolbar as ToolBarBase;
            canvas.FillColor = toolbar?.DividedLineStroke ?? this.Color;
            float thickness = (float)(toolbar?.DividedLineStrokeThickness ?? 1);
            if (this.Toolbar == null || this.Toolbar.Orientation == ToolbarOrientation.Horizontal)
            {
                canvas.FillRectangle(dirtyRect.Center.X - (thickness / 2), dirtyRect.Y + (dirtyRect.Height / 4), thickness, dirtyRect.Height / 2);
            }
            else
            {
                canvas.FillRectangle(dirtyRect.X + (dirtyRect.Width / 4), dirtyRect.Center.Y - (thickness / 2), dirtyRect.Width / 2, thickness);
            }
        }
    }
}
