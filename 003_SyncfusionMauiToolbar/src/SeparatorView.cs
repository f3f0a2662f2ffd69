using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// The view of a <see cref="SeparatorToolbarItem"/>: a 10 long gap across the main axis with a line of the
    /// toolbar's divider colour in its middle.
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

        internal IToolbarView? Toolbar { get; private set; }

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
            if (!this.showLine || this.Toolbar is not ToolBarBase toolbar)
            {
                return;
            }

            canvas.FillColor = toolbar.DividedLineStroke;
            float thickness = (float)toolbar.DividedLineStrokeThickness;
            if (this.Toolbar.Orientation == ToolbarOrientation.Horizontal)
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
