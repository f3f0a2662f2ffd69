namespace Syncfusion.Maui.ProgressBar
{
    using Microsoft.Maui.Controls;

    /// <summary>
    /// Gets properties to maintain Step Progress bar properties in the step progress bar item generation.
    /// </summary>
    internal interface IStepProgressBar
    {
        /// <summary>
        /// Gets orientation of the step progress bar.
        /// </summary>
        StepProgressBarOrientation Orientation { get; }

        /// <summary>
        /// Gets the space between steps.
        /// </summary>
        double LabelSpacing { get; }

        /// <summary>
        /// Gets the style of the step's design, which can be customized for step when the process has been completed.
        /// </summary>
        StepSettings CompletedStepSettings { get; }

        /// <summary>
        /// Gets the style of the step's design, which can be customized for step when the process is considered as currently in progress.
        /// </summary>
        StepSettings InProgressStepSettings { get; }

        /// <summary>
        /// Gets the style of the step's design, which can be customized for step when the process has not been started yet.
        /// </summary>
        StepSettings NotStartedStepSettings { get; }

        /// <summary>
        /// Gets the label position for each step. A default is <see cref="LabelPosition.Bottom"/>.
        /// </summary>
        LabelPosition LabelPosition { get; }

        /// <summary>
        /// Gets the progress bar animation duration.
        /// </summary>
        double ProgressAnimationDuration { get; }

        /// <summary>
        /// Gets the size of the step.
        /// </summary>
        double StepSize { get; }

        /// <summary>
        /// Gets the size of the step content.
        /// </summary>
        double StepContentSize { get; }

        /// <summary>
        /// Gets the background of the progress bar.
        /// </summary>
        Brush ProgressBarBackground { get; }

        /// <summary>
        /// Gets the width of the step stroke.
        /// </summary>
        int StepStrokeWidth { get; }

        /// <summary>
        /// Gets the step progress bar tooltip settings.
        /// </summary>
        StepProgressBarToolTipSettings ToolTipSettings { get; }

        /// <summary>
        /// Gets the data template for tooltip.
        /// </summary>
        DataTemplate ToolTipTemplate { get; }

        /// <summary>
        /// Gets a value indicating whether to show tooltip.
        /// </summary>
        bool ShowToolTip { get; }

        /// <summary>
        /// Gets the data template for step item.
        /// </summary>
        DataTemplate StepTemplate { get; }

        /// <summary>
        /// Gets the data template for primary text in step.
        /// </summary>
        DataTemplate PrimaryTextTemplate { get; }

        /// <summary>
        /// Gets the data template for secondary text in step.
        /// </summary>
        DataTemplate SecondaryTextTemplate { get; }

        /// <summary>
        /// Gets a value indicating whether the layout is RTL or not. 
        /// </summary>
        bool IsRTLLayout { get; }

        /// <summary>
        /// Invokes when the step was tapped.
        /// </summary>
        /// <param name="e">Step tapped event args.</param>
        void OnStepTapped(StepTappedEventArgs e);

        /// <summary>
        /// Invokes when the tooltip shows.
        /// </summary>
        /// <param name="stepProgressBarItem">Step progress bar item to show tooltip.</param>
        /// <param name="canAnimate">Value indicating whether the tooltip is show as animated or not.</param>
        void ShowTooltip(StepProgressBarItem stepProgressBarItem, bool canAnimate);

        /// <summary>
        /// Invokes when the tooltip hides.
        /// </summary>
        void HideTooltip();
    }
}
