/*
 * Shows one overflow item as a padded label inside the more drop-down and forwards taps to a
 * callback supplied by the toolbar. The toolbar sets the selection flag through UpdateSelection,
 * which redraws the background fill; Dispose drops the callback so later taps do nothing.
 */
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// An entry of the more drop-down: the text (or tooltip text) of an item that did not fit. Tapping it acts as
    /// tapping the item.
    /// </summary>
    internal class MoreItemView : SfView
    {
        private readonly Label label;

        private Action<SfToolbarItem>? tapped;

        internal MoreItemView(SfToolbarItem toolbarItem, Action<SfToolbarItem> tapped)
        {
            this.ToolbarItem = toolbarItem;
            this.tapped = tapped;
            // Falls back to the tooltip text when the item has no text, so an icon-only item still
            // gets a readable entry.
            this.label = new Label { Text = string.IsNullOrEmpty(toolbarItem.Text) ? toolbarItem.ToolTipText : toolbarItem.Text, Padding = new Thickness(16, 12) };
            this.Children.Add(this.label);
            this.IsEnabled = toolbarItem.IsEnabled;
            this.DrawingOrder = DrawingOrder.BelowContent;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => this.OnTapped();
            this.GestureRecognizers.Add(tap);
        }

        internal SfToolbarItem ToolbarItem { get; }

        internal bool IsSelected { get; private set; }

        internal void OnTapped()
        {
            // A disabled entry swallows the tap instead of selecting the item.
            if (this.IsEnabled)
            {
                this.tapped?.Invoke(this.ToolbarItem);
            }
        }

        internal void UpdateSelection(bool isSelected)
        {
            this.IsSelected = isSelected;
            // Redraws so OnDraw picks up the new flag.
            this.InvalidateDrawable();
        }

        internal void Dispose()
        {
            this.tapped = null;
            this.Children.Clear();
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.IsSelected)
            {
                canvas.FillColor = Color.FromArgb("#E8DEF8");
                canvas.FillRectangle(dirtyRect);
            }
        }
    }
}
