namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// An enum that specifies the step progress bar content type to be included in step.
    /// </summary>
    public enum StepContentType
    {
        /// <summary>
        /// The step has no content, which represents regular step progress bar.
        /// </summary>
        None,

        /// <summary>
        /// The step has numbering in it, which increments from the left.
        /// </summary>
        Numbering,

        /// <summary>
        /// The step has ticks icon in it, which represents that the progress has been completed.
        /// </summary>
        Tick,

        /// <summary>
        /// The step has cross icon in it, which represents that the progress has not been completed.
        /// </summary>
        Cross,

        /// <summary>
        /// The step has dot icon in it, which represents that the progress has in progress.
        /// </summary>
        Dot
    }
}
