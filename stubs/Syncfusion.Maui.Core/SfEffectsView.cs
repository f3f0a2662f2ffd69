// Stands in for Syncfusion.Maui.Core's touch effects (SfEffectsView, SfEffects, RippleStartPosition): the ripple and
// highlight a pressed element shows.
namespace Syncfusion.Maui.Core
{
    public enum SfEffects
    {
        None,
        Highlight,
        Ripple,
    }

    public enum RippleStartPosition
    {
        Default,
        Left,
        Top,
        Right,
        Bottom,
    }

    /// <summary>
    /// Holds the effect currently shown over its content and paints it.
    /// </summary>
    public class SfEffectsView : SfView
    {
        public SfEffects ActiveEffects { get; private set; }

        public RippleStartPosition RippleStartPosition { get; private set; }

        public Color EffectColor { get; set; } = Color.FromRgba(0, 0, 0, 0.12f);

        public SfEffectsView()
        {
            this.DrawingOrder = DrawingOrder.BelowContent;
        }

        public void ApplyEffects(SfEffects effects, RippleStartPosition startPosition)
        {
            this.ActiveEffects = effects;
            this.RippleStartPosition = startPosition;
            this.InvalidateDrawable();
        }

        public void Reset()
        {
            this.ActiveEffects = SfEffects.None;
            this.InvalidateDrawable();
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.ActiveEffects != SfEffects.None)
            {
                canvas.FillColor = this.EffectColor;
                canvas.FillRectangle(dirtyRect);
            }
        }
    }
}
