namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Provides data for the tap of a step.
    /// </summary>
    public class StepTappedEventArgs : EventArgs
    {
    }
}
