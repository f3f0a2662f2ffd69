namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// An enum that specifies the step progress bar status of each item.
    /// </summary>
    public enum StepStatus
    {
        /// <summary>
        /// The step is not started yet.
        /// </summary>
        NotStarted,

        /// <summary>
        /// The step is in progress.
        /// </summary>
        InProgress,

        /// <summary>
        /// The step is completed.
        /// </summary>
        Completed
    }
}
