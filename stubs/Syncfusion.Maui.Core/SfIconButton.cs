// Stands in for Syncfusion.Maui.Core's SfIconButton: a button wrapping one view, with touch effects.
namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// A button that shows a child view over an effects layer.
    /// </summary>
    public class SfIconButton : SfView
    {
        public SfIconButton(View child, bool showTouchEffect = true, bool isSquareSelection = true, bool isHoveringOnReleased = true)
        {
            this.Child = child;
            this.ShowTouchEffect = showTouchEffect;
            this.IsSquareSelection = isSquareSelection;
            this.IsHoveringOnReleased = isHoveringOnReleased;
            this.EffectsView = new SfEffectsView();
            this.Children.Add(this.EffectsView);
            this.Children.Add(child);
        }

        public View Child { get; }

        public SfEffectsView EffectsView { get; }

        public bool ShowTouchEffect { get; set; }

        public bool IsSquareSelection { get; }

        public bool IsHoveringOnReleased { get; }

        /// <summary>
        /// Colours the icon when the child is a built-in icon.
        /// </summary>
        public void UpdateIconColor(Color color)
        {
            if (this.Child is SfIconView iconView)
            {
                iconView.IconColor = color;
                iconView.InvalidateDrawable();
            }
        }

        /// <summary>
        /// The child is centred in the button's bounds; the effects layer fills them.
        /// </summary>
        protected override Size ArrangeContent(Rect bounds)
        {
            ((IView)this.EffectsView).Arrange(bounds);
            var size = this.Child.DesiredSize;
            ((IView)this.Child).Arrange(new Rect(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height));
            return bounds.Size;
        }
    }
}
