namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// An enum that specifies the step shape.
    /// </summary>
    public enum StepShapeType
    {
        /// <summary>
        /// The step shape has will be a circle.
        /// </summary>
        Circle,

        /// <summary>
        /// The step shape has will be a square.
        /// </summary>
        Square,
    }
}
