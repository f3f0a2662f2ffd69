// Stands in for Syncfusion.Maui.Core's tooltip (SfTooltip, TooltipPosition): a content view holding the tooltip's
// content with its position, display duration and border. Only the members its callers use.
namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Side of the target on which the tooltip is placed.
    /// </summary>
    public enum TooltipPosition
    {
        Default,
        Left,
        Top,
        Right,
        Bottom,
    }

    /// <summary>
    /// A tooltip: a view showing its <see cref="ContentView.Content"/> beside a target.
    /// </summary>
    public class SfTooltip : ContentView
    {
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(TooltipPosition), typeof(SfTooltip), TooltipPosition.Default);

        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(double), typeof(SfTooltip), 2d);

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SfTooltip), null);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(SfTooltip), 0d);

        /// <summary>
        /// Gets the settings the tooltip is drawn with.
        /// </summary>
        public TooltipHelper Helper { get; } = new TooltipHelper();

        /// <summary>
        /// Gets whether the tooltip is shown, and where: its own rectangle and the target rectangle it points to.
        /// </summary>
        public bool IsShown { get; private set; }

        public Rect TooltipRect { get; private set; }

        public Rect TargetRect { get; private set; }

        /// <summary>
        /// Shows the tooltip in the given rectangle, pointing at the target rectangle.
        /// </summary>
        public void Show(Rect tooltipRect, Rect targetRect, bool animated)
        {
            this.TooltipRect = tooltipRect;
            this.TargetRect = targetRect;
            this.IsShown = true;
            this.IsVisible = true;
        }

        public void Hide(bool animated)
        {
            this.IsShown = false;
            this.IsVisible = false;
        }

        /// <summary>
        /// Gets or sets the side of the target on which the tooltip is placed.
        /// </summary>
        public TooltipPosition Position
        {
            get => (TooltipPosition)this.GetValue(PositionProperty);
            set => this.SetValue(PositionProperty, value);
        }

        /// <summary>
        /// Gets or sets how long, in seconds, the tooltip stays shown.
        /// </summary>
        public double Duration
        {
            get => (double)this.GetValue(DurationProperty);
            set => this.SetValue(DurationProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush of the tooltip's border.
        /// </summary>
        public Brush? Stroke
        {
            get => (Brush?)this.GetValue(StrokeProperty);
            set => this.SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the width of the tooltip's border.
        /// </summary>
        public double StrokeWidth
        {
            get => (double)this.GetValue(StrokeWidthProperty);
            set => this.SetValue(StrokeWidthProperty, value);
        }
    }

    /// <summary>
    /// Drawing settings of a tooltip.
    /// </summary>
    public class TooltipHelper
    {
        public Thickness Padding { get; set; }
    }
}
