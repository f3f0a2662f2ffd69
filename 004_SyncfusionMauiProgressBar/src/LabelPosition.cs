namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// An enum that specifies the label position of each step in the <see cref="SfStepProgressBar"/>.
    /// </summary>
    public enum LabelPosition
    {
        /// <summary>
        /// The step content has primary and secondary header text, which positioned at the start of the step.
        /// </summary>
        Start,

        /// <summary>
        /// The step content has primary and secondary header text, which positioned at the end of the step.
        /// </summary>
        End,

        /// <summary>
        /// The step content has primary and secondary header text, which positioned at the top of the step.
        /// </summary>
        Top,

        /// <summary>
        /// The step content has primary and secondary header text, which positioned at the bottom of the step.
        /// </summary>
        Bottom,
    }
}
