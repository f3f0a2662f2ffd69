namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Represents a step of the step progress bar.
    /// </summary>
    public class StepProgressBarItem
    {
        /// <summary>
        /// Gets or sets the text shown in the tooltip of the step.
        /// </summary>
        public string ToolTipText { get; set; } = string.Empty;
    }
}
