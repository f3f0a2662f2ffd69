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
        public StepProgressBarTextStyle TextStyle { get; set; } = new StepProgressBarTextStyle();
    }

    /// <summary>
    /// Represents the style of a text in the step progress bar.
    /// </summary>
    public class StepProgressBarTextStyle
    {
        /// <summary>
        /// Gets or sets the font size of the text.
        /// </summary>
        public double FontSize { get; set; } = 14;

        /// <summary>
        /// Gets or sets the font attributes of the text.
        /// </summary>
        public FontAttributes FontAttributes { get; set; }

        /// <summary>
        /// Gets or sets the font family of the text.
        /// </summary>
        public string? FontFamily { get; set; }

        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        public Color? TextColor { get; set; }
    }
}
