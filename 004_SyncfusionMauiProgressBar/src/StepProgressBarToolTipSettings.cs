using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Represents the tooltip settings of the step progress bar.
    /// </summary>
    public class StepProgressBarToolTipSettings
    {
        /// <summary>
        /// Gets or sets the background of the tooltip.
        /// </summary>
        public Brush? Background { get; set; }

        /// <summary>
        /// Gets or sets the border brush of the tooltip.
        /// </summary>
        public Brush? Stroke { get; set; }

        /// <summary>
        /// Gets or sets how long the tooltip stays shown.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets the style of the tooltip text.
        /// </summary>
        public TextStyle TextStyle { get; set; } = new TextStyle();
    }
}
