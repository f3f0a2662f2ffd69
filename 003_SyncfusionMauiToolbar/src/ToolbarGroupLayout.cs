/*
 * Measures and arranges one group of item views along the toolbar's orientation, skipping hidden
 * children. Orientation and spacing are read from the shared toolbar on every pass, so changing
 * either shows on the next layout. Views go in through the index helpers, while alignment and
 * order lookups use the separate OrderedItems list.
 */
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// A group of item views between separators, laid out in a row (a column for a vertical toolbar) with the
    /// toolbar's item spacing. <see cref="OrderedItems"/> is the group's items in declared order.
    /// </summary>
    internal class ToolbarGroupLayout : SfView
    {
        private readonly IToolbarView toolbar;

        internal ToolbarGroupLayout(IToolbarView toolbar, IList<BaseToolbarItem> orderedItems, int sequenceIndex)
        {
            this.toolbar = toolbar;
            this.OrderedItems = orderedItems;
            this.SequenceIndex = sequenceIndex;
        }

        internal IList<BaseToolbarItem> OrderedItems { get; }

        internal int SequenceIndex { get; }

        /// <summary>
        /// Gets or sets the gap to the next group; NaN uses the toolbar's spacing.
        /// </summary>
        internal double NextGroupGap { get; set; } = double.NaN;

        internal ToolbarItemAlignment GroupAlignment { get; private set; } = ToolbarItemAlignment.Center;

        internal bool HasVisibleChildren => this.Children.Any(c => c.IsVisible);

        internal int ChildrenCount => this.Children.Count;

        /// <summary>
        /// The group takes the alignment of its first item.
        /// </summary>
        internal void RefreshAlignment()
        {
            // An empty group falls back to Center; a group whose first item is Trailing becomes
            // End, since Trailing equals End.
            this.GroupAlignment = this.OrderedItems.FirstOrDefault()?.Alignment ?? ToolbarItemAlignment.Center;
        }

        /// <summary>
        /// Returns -1 when the item is not in this group, as IList.IndexOf does.
        /// </summary>
        internal int GetOrderIndex(BaseToolbarItem item) => this.OrderedItems.IndexOf(item);

        internal bool ContainsChild(View view) => this.Children.Contains(view);

        internal int IndexOfChild(View view) => this.Children.IndexOf(view);

        internal void InsertChildAt(int index, View view) => this.Children.Insert(index, view);

        internal void RemoveChild(View view) => this.Children.Remove(view);

        /// <summary>
        /// Returns a copy, so changing the group's children while enumerating the result does not
        /// disturb the enumeration.
        /// </summary>
        internal IEnumerable<View> GetGroupChildren() => this.Children.ToList();

        internal void Dispose() => this.Children.Clear();

        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;
            // Negative spacing is clamped to 0. Spacing is added after every visible child and one
            // is taken back below: children 40 and 60 wide with spacing 8 give 40+8+60+8-8 = 108.
            double spacing = Math.Max(0, this.toolbar.ItemSpacing), main = 0, cross = 0;
            foreach (var child in this.Children.Where(c => c.IsVisible))
            {
                var size = ((IView)child).Measure(widthConstraint, heightConstraint);
                main += (isHorizontal ? size.Width : size.Height) + spacing;
                cross = Math.Max(cross, isHorizontal ? size.Height : size.Width);
            }

            // Max keeps an empty group at 0 instead of minus the spacing.
            main = Math.Max(0, main - spacing);
            return isHorizontal ? new Size(main, cross) : new Size(cross, main);
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;
            double spacing = Math.Max(0, this.toolbar.ItemSpacing), position = isHorizontal ? bounds.X : bounds.Y;
            foreach (var child in this.Children.Where(c => c.IsVisible))
            {
                // Uses the size from the last measure pass, so MeasureContent must have run first;
                // the cross axis takes the full bounds, not the child's desired size.
                var size = child.DesiredSize;
                ((IView)child).Arrange(isHorizontal ? new Rect(position, bounds.Y, size.Width, bounds.Height) : new Rect(bounds.X, position, bounds.Width, size.Height));
                position += (isHorizontal ? size.Width : size.Height) + spacing;
            }

            return bounds.Size;
        }
    }
}
