// Stands in for Syncfusion.Maui.Core's SfView (and DrawingOrder): a MAUI layout whose subclasses measure and arrange
// their children in MeasureContent/ArrangeContent and draw on a canvas in OnDraw.
using System.Collections;
using Microsoft.Maui.Layouts;

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Where the view's own drawing goes relative to its children.
    /// </summary>
    public enum DrawingOrder
    {
        NoDraw,
        BelowContent,
        BelowContentAndOnTop,
        AboveContent,
    }

    /// <summary>
    /// A layout that hands measuring and arranging to <see cref="MeasureContent"/> and <see cref="ArrangeContent"/>
    /// and its drawing to <see cref="OnDraw"/>.
    /// </summary>
    public class SfView : Layout, IDrawable
    {
        private readonly ChildList children;

        public SfView()
        {
            this.children = new ChildList(this);
        }

        /// <summary>
        /// Gets the child views, in drawing and layout order.
        /// </summary>
        public new IList<View> Children => this.children;

        /// <summary>
        /// Gets or sets where <see cref="OnDraw"/> paints relative to the children.
        /// </summary>
        public DrawingOrder DrawingOrder { get; set; }

        /// <summary>
        /// Requests a redraw of the view's own drawing.
        /// </summary>
        public void InvalidateDrawable()
        {
            this.Handler?.Invoke(nameof(IGraphicsView.Invalidate));
        }

        void IDrawable.Draw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.DrawingOrder != DrawingOrder.NoDraw)
            {
                this.OnDraw(canvas, dirtyRect);
            }
        }

        /// <summary>
        /// Measures the visible children: each gets the full constraints (a child with absolute layout bounds, their
        /// size), and the view takes the largest extent.
        /// </summary>
        protected virtual Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            double width = 0, height = 0;
            foreach (var child in this.Children)
            {
                if (child.IsVisible)
                {
                    Rect? placed = Placed(child, new Rect(0, 0, widthConstraint, heightConstraint));
                    var size = ((IView)child).Measure(placed?.Width ?? widthConstraint, placed?.Height ?? heightConstraint);
                    width = Math.Max(width, (placed is { } p && double.IsFinite(p.Right) ? p.X : 0) + size.Width);
                    height = Math.Max(height, (placed is { } q && double.IsFinite(q.Bottom) ? q.Y : 0) + size.Height);
                }
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Arranges every visible child over the whole bounds, or at its absolute layout bounds where they are set
        /// (with their proportional flags and automatic sizes, as an AbsoluteLayout places them).
        /// </summary>
        protected virtual Size ArrangeContent(Rect bounds)
        {
            foreach (var child in this.Children)
            {
                if (child.IsVisible)
                {
                    ((IView)child).Arrange(Placed(child, bounds) ?? bounds);
                }
            }

            return bounds.Size;
        }

        /// <summary>
        /// The place of a child whose absolute layout bounds are set, inside the given bounds; null for any other.
        /// </summary>
        private static Rect? Placed(View child, Rect bounds)
        {
            if (!child.IsSet(AbsoluteLayout.LayoutBoundsProperty))
            {
                return null;
            }

            Rect placed = AbsoluteLayout.GetLayoutBounds(child);
            AbsoluteLayoutFlags flags = AbsoluteLayout.GetLayoutFlags(child);
            IView view = child;
            double width = placed.Width == AbsoluteLayout.AutoSize ? view.DesiredSize.Width
                : flags.HasFlag(AbsoluteLayoutFlags.WidthProportional) ? placed.Width * bounds.Width : placed.Width;
            double height = placed.Height == AbsoluteLayout.AutoSize ? view.DesiredSize.Height
                : flags.HasFlag(AbsoluteLayoutFlags.HeightProportional) ? placed.Height * bounds.Height : placed.Height;
            double x = flags.HasFlag(AbsoluteLayoutFlags.XProportional) ? (bounds.Width - width) * placed.X : placed.X;
            double y = flags.HasFlag(AbsoluteLayoutFlags.YProportional) ? (bounds.Height - height) * placed.Y : placed.Y;
            return new Rect(bounds.X + x, bounds.Y + y, width, height);
        }

        protected virtual void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
        }

        /// <summary>
        /// Gets the accessibility nodes of what the view draws at the given size: a plain view draws no elements of
        /// its own, so it has none.
        /// </summary>
        protected virtual List<SemanticsNode> GetSemanticsNodesCore(double width, double height) => new();

        protected override ILayoutManager CreateLayoutManager() => new ContentLayoutManager(this);

        private sealed class ContentLayoutManager(SfView view) : ILayoutManager
        {
            /// <summary>
            /// An explicit width or height request, and the minimum and maximum, win over the measured content.
            /// </summary>
            public Size Measure(double widthConstraint, double heightConstraint)
            {
                var size = view.MeasureContent(widthConstraint, heightConstraint);
                IView v = view;
                return new Size(
                    LayoutManager.ResolveConstraints(widthConstraint, v.Width, size.Width, v.MinimumWidth, v.MaximumWidth),
                    LayoutManager.ResolveConstraints(heightConstraint, v.Height, size.Height, v.MinimumHeight, v.MaximumHeight));
            }

            public Size ArrangeChildren(Rect bounds) => view.ArrangeContent(bounds);
        }

        /// <summary>
        /// The layout's children seen as views; every change goes through the layout.
        /// </summary>
        private sealed class ChildList(SfView owner) : IList<View>
        {
            private IList<IView> Items => owner;

            public View this[int index] { get => (View)this.Items[index]; set => this.Items[index] = value; }

            public int Count => this.Items.Count;

            public bool IsReadOnly => false;

            public void Add(View item) => this.Items.Add(item);

            public void Clear() => this.Items.Clear();

            public bool Contains(View item) => this.Items.Contains(item);

            public void CopyTo(View[] array, int arrayIndex) => this.Items.Cast<View>().ToList().CopyTo(array, arrayIndex);

            public IEnumerator<View> GetEnumerator() => this.Items.Cast<View>().GetEnumerator();

            public int IndexOf(View item) => this.Items.IndexOf(item);

            public void Insert(int index, View item) => this.Items.Insert(index, item);

            public bool Remove(View item) => this.Items.Remove(item);

            public void RemoveAt(int index) => this.Items.RemoveAt(index);

            IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
        }
    }
}
