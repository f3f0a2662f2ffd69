using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// Lays item views out in rows (columns for a vertical toolbar), starting a new row when the next view does not
    /// fit; rows fill from the right in right-to-left. Used for MultiRow overflow and the Extended row. A tap on an
    /// item selects it as in the main row.
    /// </summary>
    internal class MultiRowLayout : SfView, ITouchListener
    {
        internal bool IsRTL;

        private readonly IToolbarView toolbar;

        private readonly List<(View View, Rect Bounds)> placements = new();

        private bool isPressed;

        internal MultiRowLayout(IToolbarView toolbar)
        {
            this.toolbar = toolbar;
            this.IsRTL = toolbar.IsRTL;
            this.FlowDirection = FlowDirection.LeftToRight;
            this.AddTouchListener(this);
        }

        void ITouchListener.OnTouch(PointerEventArgs e)
        {
            var toolbarItem = ToolbarHelper.GetSelectedToolbarItem(e.TouchPoint, this.toolbar, this, true);
            if (e.PointerDeviceType == PointerDeviceType.Mouse && e.Action == PointerActions.Moved)
            {
                ToolbarHelper.UpdateItemHover(toolbarItem, this);
            }

            if (e.Action == PointerActions.Pressed)
            {
                this.isPressed = true;
            }
            else if (e.Action == PointerActions.Released || e.Action == PointerActions.Cancelled || e.Action == PointerActions.Exited)
            {
                if (e.Action == PointerActions.Released && this.isPressed && toolbarItem != null && ToolbarHelper.GetView(toolbarItem).IsEnabled)
                {
                    this.toolbar.InvokeTappedEvent(toolbarItem, this.toolbar.PreviousSelectedItem);
                    ToolbarHelper.UpdateToolbarSelection(this.toolbar, toolbarItem);
                }

                this.isPressed = false;
                ToolbarHelper.UpdateItemHover(null, this);
            }
        }

        /// <summary>
        /// Rows start half the toolbar's padding in and keep the item spacing between views and between rows.
        /// Example: width 200, padding 20, spacing 0 and three views 80 wide give rows of two and one, 2 x 48 high.
        /// </summary>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            this.placements.Clear();
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;
            double spacing = Math.Max(0, this.toolbar.ItemSpacing);
            double inset = this.toolbar.DefaultPadding / 2;
            double limit = isHorizontal ? widthConstraint : heightConstraint;
            double main = inset, cross = 0, lineCross = 0, longest = 0;
            foreach (var child in this.Children)
            {
                if (!child.IsVisible)
                {
                    continue;
                }

                var size = ((IView)child).Measure(isHorizontal ? double.PositiveInfinity : widthConstraint, isHorizontal ? heightConstraint : double.PositiveInfinity);
                double length = isHorizontal ? size.Width : size.Height;
                if (main > inset && main + length + inset > limit)
                {
                    main = inset;
                    cross += lineCross + spacing;
                    lineCross = 0;
                }

                this.placements.Add((child, isHorizontal ? new Rect(main, cross, length, size.Height) : new Rect(cross, main, size.Width, length)));
                main += length + spacing;
                longest = Math.Max(longest, main - spacing + inset);
                lineCross = Math.Max(lineCross, isHorizontal ? Math.Max(48, size.Height) : Math.Max(48, size.Width));
            }

            cross += lineCross;
            double mainSize = double.IsFinite(limit) ? limit : longest;
            return isHorizontal ? new Size(mainSize, cross) : new Size(cross, mainSize);
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            bool isHorizontal = this.toolbar.Orientation == ToolbarOrientation.Horizontal;
            foreach (var (view, rect) in this.placements)
            {
                var x = this.IsRTL && isHorizontal ? bounds.Width - rect.X - rect.Width : rect.X;
                ((IView)view).Arrange(new Rect(bounds.X + x, bounds.Y + rect.Y, rect.Width, isHorizontal ? Math.Max(48, rect.Height) : rect.Height));
            }

            return bounds.Size;
        }
    }
}
