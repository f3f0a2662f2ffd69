namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Represents the design of the steps of one <see cref="StepStatus"/>.
    /// </summary>
    public class StepSettings
    {
    }
}
