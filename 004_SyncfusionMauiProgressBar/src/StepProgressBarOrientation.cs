namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// An enum that specifies the orientation of step progress bar.
    /// </summary>
    public enum StepProgressBarOrientation
    {
        /// <summary>
        /// The orientation of step progress bar steps arranged horizontally.
        /// </summary>
        Horizontal,

        /// <summary>
        /// The orientation of step progress bar steps arranged vertically.
        /// </summary>
        Vertical
    }
}
