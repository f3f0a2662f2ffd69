namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Enum for corner style of the step.
    /// </summary>
    public enum CornerStyle
    {
        /// <summary>
        /// The corner type has both flat corner.
        /// </summary>
        BothFlat,

        /// <summary>
        /// The corner type has both round corner.
        /// </summary>
        BothCurve,

        /// <summary>
        /// The corner type has start flat and end round corner.
        /// </summary>
        EndCurve,

        /// <summary>
        /// The corner type has start round and end flat corner.
        /// </summary>
        StartCurve,
    }
}
