using Microsoft.Maui.Layouts;
using Rect = Microsoft.Maui.Graphics.Rect;
using Size = Microsoft.Maui.Graphics.Size;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Hosts the scroll view and what shows over it (dialogs, panes, the eraser cursor): a child with layout bounds
    /// set (<see cref="AbsoluteLayout.SetLayoutBounds(BindableObject, Rect)"/>) is placed at them, every other child
    /// fills the container.
    /// </summary>
    internal class ScrollableViewContainer : Layout
    {
        protected override ILayoutManager CreateLayoutManager() => new OverlayLayoutManager(this);

        sealed class OverlayLayoutManager(ScrollableViewContainer container) : ILayoutManager
        {
            public Size Measure(double widthConstraint, double heightConstraint)
            {
                double width = 0, height = 0;
                foreach (var child in container)
                {
                    var size = child.Measure(widthConstraint, heightConstraint);
                    width = Math.Max(width, size.Width);
                    height = Math.Max(height, size.Height);
                }

                // With a finite constraint the container takes all of it; otherwise it takes the
                // largest child. For example, a width of 800 with unbounded height and children
                // 300 and 500 high gives 800×500.
                return new Size(double.IsFinite(widthConstraint) ? widthConstraint : width, double.IsFinite(heightConstraint) ? heightConstraint : height);
            }

            public Size ArrangeChildren(Rect bounds)
            {
                foreach (var child in container)
                {
                    // IsSet separates bounds set explicitly from the default value, so only
                    // children given bounds are placed at them.
                    if (child is BindableObject bindable && bindable.IsSet(AbsoluteLayout.LayoutBoundsProperty))
                    {
                        var placed = AbsoluteLayout.GetLayoutBounds(bindable);
                        // AutoSize takes the size the child reported when it was last measured.
                        double width = placed.Width == AbsoluteLayout.AutoSize ? child.DesiredSize.Width : placed.Width;
                        double height = placed.Height == AbsoluteLayout.AutoSize ? child.DesiredSize.Height : placed.Height;
                        // The placed position is an offset from the container's own origin.
                        child.Arrange(new Rect(bounds.X + placed.X, bounds.Y + placed.Y, width, height));
                    }
                    else
                    {
                        // A child without layout bounds covers the whole container.
                        child.Arrange(bounds);
                    }
                }

                return bounds.Size;
            }
        }
    }
}
