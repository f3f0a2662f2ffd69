/*
 * The toolbar drives this view through flag methods: UpdateSelection, ClearSelection, UpdateHover
 * and ClearHover each set a flag and request a redraw, and OnDraw reads both flags. The
 * constructor subscribes to the item's PropertyChanged, and Dispose must be called to unsubscribe,
 * or the item keeps this view alive. Only text and icon changes are followed later. Other item
 * properties, such as IsEnabled or ToolTipText, are read once at construction.
 */
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.Toolbar
{
    /// <summary>
    /// The built-in view of an item: its icon and text over a touch-effects layer, with selection and hover drawn
    /// behind them. Icon and text swap sides in right-to-left.
    /// </summary>
    internal class DefaultToolbarItemView : SfView
    {
        /// <summary>
        /// The icon is measured within this square whatever the image's own size.
        /// </summary>
        private const double IconSize = 24;

        /// <summary>
        /// Applied on each side, so 24 of the measured width is padding.
        /// </summary>
        private const double ItemPadding = 12;

        private readonly SfToolbarItem toolbarItem;

        private readonly IToolbarView toolbar;

        private readonly Image icon;

        private readonly Label label;

        internal DefaultToolbarItemView(SfToolbarItem toolbarItem, IToolbarView toolbar)
        {
            this.toolbarItem = toolbarItem;
            this.toolbar = toolbar;
            this.EffectsView = new SfEffectsView();
            this.icon = new Image { Source = toolbarItem.Icon, WidthRequest = IconSize, HeightRequest = IconSize, IsVisible = toolbarItem.Icon != null };
            this.label = new Label { Text = toolbarItem.Text, VerticalTextAlignment = TextAlignment.Center, IsVisible = !string.IsNullOrEmpty(toolbarItem.Text) };
            this.Children.Add(this.EffectsView);
            this.Children.Add(this.icon);
            this.Children.Add(this.label);
            this.IsEnabled = toolbarItem.IsEnabled;
            // Makes OnDraw paint the selection and hover shapes behind the icon and label.
            this.DrawingOrder = DrawingOrder.BelowContent;
            // Screen readers get the tooltip text when there is one, otherwise the item's text.
            Microsoft.Maui.Controls.SemanticProperties.SetDescription(this, string.IsNullOrEmpty(toolbarItem.ToolTipText) ? toolbarItem.Text : toolbarItem.ToolTipText);
            toolbarItem.PropertyChanged += this.OnItemPropertyChanged;
        }

        internal SfEffectsView EffectsView { get; }

        internal bool IsSelected { get; set; }

        internal bool IsHovered { get; private set; }

        internal void UpdateSelection()
        {
            this.IsSelected = true;
            this.InvalidateDrawable();
        }

        internal void ClearSelection()
        {
            this.IsSelected = false;
            this.InvalidateDrawable();
        }

        internal void UpdateHover()
        {
            this.IsHovered = true;
            this.InvalidateDrawable();
        }

        internal void ClearHover()
        {
            this.IsHovered = false;
            // Also resets the touch-effects layer, so no pressed or hovered effect outlives the
            // pointer.
            this.EffectsView.Reset();
            this.InvalidateDrawable();
        }

        internal void UpdateTextAndIconPosition()
        {
            // Positions are only computed in measure and arrange, so requesting a new measure is
            // enough to re-place icon and text.
            this.InvalidateMeasure();
        }

        internal void Dispose()
        {
            this.toolbarItem.PropertyChanged -= this.OnItemPropertyChanged;
            this.Children.Clear();
        }

        /// <summary>
        /// Padding on both sides of the icon and text, the two 8 apart; at least the 48 of an icon item and 40 high.
        /// </summary>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            // Text is measured with unlimited width, so it never wraps and widens the item
            // instead. A 24-wide icon plus 40-wide text gives 24 + 24 + 8 + 40 = 96 wide and
            // max(40, 24 + 16) = 40 high.
            var iconSize = this.icon.IsVisible ? ((IView)this.icon).Measure(IconSize, IconSize) : Size.Zero;
            var textSize = this.label.IsVisible ? ((IView)this.label).Measure(double.PositiveInfinity, heightConstraint) : Size.Zero;
            var gap = this.icon.IsVisible && this.label.IsVisible ? 8 : 0;
            var width = Math.Max(ToolbarHelper.GetIconWidth(), (2 * ItemPadding) + iconSize.Width + gap + textSize.Width);
            var height = Math.Max(40, Math.Max(iconSize.Height, textSize.Height) + 16);
            return new Size(width, height);
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            ((IView)this.EffectsView).Arrange(bounds);
            // Uses the DesiredSize left by MeasureContent, so arranging relies on a measure having
            // run first.
            var iconSize = this.icon.IsVisible ? this.icon.DesiredSize : Size.Zero;
            var textSize = this.label.IsVisible ? this.label.DesiredSize : Size.Zero;
            var gap = this.icon.IsVisible && this.label.IsVisible ? 8 : 0;
            // Centres the icon, gap and text as one block. With width 120, icon 24 and text 40, x
            // is (120 - 72) / 2 = 24. Left-to-right puts the icon at 24 and the text at 56, while
            // right-to-left puts the text at 24 and the icon at 56.
            var x = bounds.X + ((bounds.Width - iconSize.Width - gap - textSize.Width) / 2);
            var iconX = this.toolbar.IsRTL ? x + textSize.Width + gap : x;
            var textX = this.toolbar.IsRTL ? x : x + iconSize.Width + gap;
            ((IView)this.icon).Arrange(new Rect(iconX, bounds.Y + ((bounds.Height - iconSize.Height) / 2), iconSize.Width, iconSize.Height));
            ((IView)this.label).Arrange(new Rect(textX, bounds.Y, textSize.Width, bounds.Height));
            return bounds.Size;
        }

        /// <summary>
        /// Selection is a filled rounded rectangle with the toolbar's corner radius; hover a lighter one.
        /// </summary>
        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.IsSelected || this.IsHovered)
            {
                // Selection takes precedence when the item is both selected and hovered.
                canvas.FillColor = this.IsSelected ? Color.FromArgb("#E8DEF8") : Color.FromRgba(0, 0, 0, 0.08f);
                // The shape is inset 4 on every side of the area being redrawn.
                canvas.FillRoundedRectangle(dirtyRect.Inflate(-4, -4), (float)this.toolbar.SelectionCornerRadius);
            }
        }

        private void OnItemPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each case hides the part whose value became empty or null and remeasures, because
            // the width depends on which parts are visible.
            if (e.PropertyName == nameof(SfToolbarItem.Text))
            {
                this.label.Text = this.toolbarItem.Text;
                this.label.IsVisible = !string.IsNullOrEmpty(this.toolbarItem.Text);
                this.InvalidateMeasure();
            }
            else if (e.PropertyName == nameof(SfToolbarItem.Icon))
            {
                this.icon.Source = this.toolbarItem.Icon;
                this.icon.IsVisible = this.toolbarItem.Icon != null;
                this.InvalidateMeasure();
            }
        }
    }
}
